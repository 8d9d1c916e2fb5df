/*
 * Reads and writes album collections and their links to albums through an injected repository,
 * taking SQL text from AlbumCollectionDataAccessSql and binding values as named parameters. GetAll
 * streams rows lazily from a data reader. The other methods each run one statement, except Delete,
 * which runs the cross-table statement first and then the collection statement.
 */
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Data;
using Helium.Dal.Core.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Helium.Abstractions.Types;

namespace Helium.Api.Dal.Core.V4;

public class AlbumCollectionDataAccess : IAlbumCollectionDataAccess
{
    private IRepositoryBase _repositoryBase;

    public AlbumCollectionDataAccess(IRepositoryBase repositoryBase)
    {
        _repositoryBase = repositoryBase;
    }

    /// <summary>
    /// Because this is an iterator, nothing runs until the caller starts enumerating, and the
    /// connection stays open until enumeration ends or the enumerator is disposed.
    /// </summary>
    public IEnumerable<AlbumCollection> GetAll()
    {
        string query = AlbumCollectionDataAccessSql.GetAll();

        using (var db = _repositoryBase.GetConnection())
        {
            DbDataReader? reader = _repositoryBase.ExecuteReader(query, db);

            if (reader == null)
            {
                // A null reader gives an empty sequence rather than an exception.
                yield break;
            }

            try
            {
                while (reader.Read())
                {
                    AlbumCollection row = new AlbumCollection();

                    var id = reader.GetOrdinal("AlbumCollection_ID");
                    var name = reader.GetOrdinal("CollectionName");

                    row.Id = _repositoryBase.GetDbInteger(reader, id);
                    // The third argument passes "[Untitled Collection]" to the helper as the
                    // fallback name for this column.
                    row.Name = _repositoryBase.GetDbString(reader, name, "[Untitled Collection]");

                    yield return row;
                }
            }
            finally
            {
                // This finally block also runs when the caller stops early and disposes the
                // enumerator, so the reader is closed on a partial read too.
                reader.Close();
            }
        }
    }

    public ICollection<int> GetByAlbum(int albumId)
    {
        var query = AlbumCollectionDataAccessSql.GetByAlbum();
        var parameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@albumid", albumId)
        };

        // Returns whatever integer list the helper builds from the rows this query selects for the
        // album.
        return _repositoryBase.GetIdListByQuery(query, parameters);
    }

    public void DeleteByAlbum(int albumId)
    {
        var query = AlbumCollectionDataAccessSql.DeleteByAlbum();
        var parameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@albumid", albumId)
        };

        _repositoryBase.ExecuteNonQuery(query, parameters);
    }

    public void AddByAlbum(int albumId, int albumCollectionId)
    {
        var query = AlbumCollectionDataAccessSql.AddByAlbum();
        var parameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@albumid", albumId),
            new DatabaseParameter("@albumcollectionid", albumCollectionId)
        };

        _repositoryBase.ExecuteNonQuery(query, parameters);
    }

    public void Update(AlbumCollectionRequest albumCollectionRequest)
    {
        // Fails before any SQL is built, because the update statement is bound to
        // @albumcollectionid and has no row to target without it.
        if (!albumCollectionRequest.Id.HasValue)
        {
            throw new ArgumentException("Id cannot be null.");
        }

        var query = AlbumCollectionDataAccessSql.Update();
        var parameters = new List<DatabaseParameter>()
        {
           new DatabaseParameter("@name", albumCollectionRequest.Name),
           new DatabaseParameter("@albumcollectionid", albumCollectionRequest.Id)
        };

        _repositoryBase.ExecuteNonQuery(query, parameters);
    }

    public void Add(string name)
    {
        var query = AlbumCollectionDataAccessSql.Add();
        var parameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@name", name)
        };

        _repositoryBase.ExecuteNonQuery(query, parameters);
    }

    public void Delete(int id)
    {
        var query = AlbumCollectionDataAccessSql.DeleteFromCrossTable();
        var parameters = new List<DatabaseParameter>()
        {
            new DatabaseParameter("@id", id)
        };

        // Runs the cross-table statement before the collection statement, and the same parameter
        // list, holding only @id, is reused for both.
        _repositoryBase.ExecuteNonQuery(query, parameters);

        query = AlbumCollectionDataAccessSql.Delete();
        _repositoryBase.ExecuteNonQuery(query, parameters);
    }
}
