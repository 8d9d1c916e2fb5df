/*
 * Keeps two case-insensitive lists of paths, favourites and custom paths, in a lazily created
 * single instance, and persists each list as a JSON string array in its own file. The first
 * Instance access creates empty lists and loads whatever files exist, and each successful add or
 * remove rewrites both files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace Helium.App.Classes
{
  public class MyComputerFavouriteService
  {
    private static MyComputerFavouriteService _instance;
    
    static IImLog Log
    {
      get { return ServiceLocator.Instance.Log; }
    }

    public static MyComputerFavouriteService Instance
    {
      get
      {
        if(_instance == null)
        {
          _instance = new MyComputerFavouriteService();
          _instance.Initialize();
        }
        return _instance;
      }
    }

    public List<string> CustomPaths { get; set; }
    public List<string> Favourites { get; set; }

    public void Load()
    {
      // A missing file leaves the list as it was, which is empty right after Initialize.
      if (File.Exists(TalrofenHelpers.MyComputerFavouritesFile))
      {
        string json = File.ReadAllText(TalrofenHelpers.MyComputerFavouritesFile);
        Favourites = JsonSerializer.Deserialize<List<string>>(json);
      }

      if (File.Exists(TalrofenHelpers.MyComputerCustomFile))
      {
        string json = File.ReadAllText(TalrofenHelpers.MyComputerCustomFile);
        CustomPaths = JsonSerializer.Deserialize<List<string>>(json);
      }
    }

    public void Save()
    {
      // Each file is written in its own try, so a failure on favourites still lets custom paths
      // save; failures are logged, not thrown.
      string json = System.Text.Json.JsonSerializer.Serialize(Favourites);
      try
      {
        File.WriteAllText(TalrofenHelpers.MyComputerFavouritesFile, json);
      }
      catch(Exception x)
      {
        Log.Warning("Unable to save favourites: " + x.Message);
      }

      json = JsonSerializer.Serialize(CustomPaths);
      try
      {
        File.WriteAllText(TalrofenHelpers.MyComputerCustomFile, json);
      }
      catch(Exception x)
      {
        Log.Warning("Unable to save custom paths: " + x.Message);
      }
    }

    public bool AddPath(string path)
    {
      // Comparison uses the current culture ignoring case, so "C:\Data" and "c:\data" count as the
      // same path and the second add returns false.
      string existing = Favourites.FirstOrDefault(x => x.Equals(path, StringComparison.CurrentCultureIgnoreCase));
      if (existing == null)
      {
        Favourites.Add(path);
        Save();
        return true;
      }
      return false;
    }

    public bool RemovePath(string path)
    {
      string existing = Favourites.FirstOrDefault(x => x.Equals(path, StringComparison.CurrentCultureIgnoreCase));
      if(existing != null)
      {
        // Removes the stored spelling found above, which may differ in case from the argument.
        Favourites.Remove(existing);
        Save();
        return true;
      }
      return false;
    }

    public bool AddCustomPath(string path)
    {
      string existing = CustomPaths.FirstOrDefault(x => x.Equals(path, StringComparison.CurrentCultureIgnoreCase));
      if(existing == null)
      {
        CustomPaths.Add(path);
        Save();
        return true;
      }

      return false;
    }

    public bool RemoveCustomPath(string path)
    {
      string existing = CustomPaths.FirstOrDefault(x => x.Equals(path, StringComparison.CurrentCultureIgnoreCase));
      if(existing != null)
      {
        CustomPaths.Remove(existing);
        Save();
        return true;
      }
      return false;
    }

    private void Initialize()
    {
      // Lists start empty so the add and remove methods work even when no saved file exists.
      Favourites = new List<string>();
      CustomPaths = new List<string>();
      Load();
    }
  }
}
