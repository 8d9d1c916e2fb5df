/*
 * Renders a visualization in up to three passes: the raymarcher draws into an offscreen
 * framebuffer at the scaled resolution, an optional post-processor shader reads that texture into
 * a second framebuffer, and a final shader draws the chosen texture into the master framebuffer at
 * window size. Init must run before anything else, because resizing does nothing and Render
 * dereferences the framebuffers until they exist. The IsLoading flag makes Render return early
 * while shaders are swapped, and one stopwatch supplies the shared iTime value to every pass.
 * Texture wraps a GL texture name with helpers to allocate storage, set filters, bind it and fill
 * it from an image file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using HeliumNet.App.Shaders;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;
using SixLabors.ImageSharp.Processing;
using GL4 = OpenTK.Graphics.OpenGL4;

namespace Helium.App.Shaders;

public static class ShaderScene
{
  /// <summary>
  /// Framebuffer that Render binds for the final pass, at the unscaled window size.
  /// </summary>
  public static int MasterFbo { get; set; }

  private static readonly Raymarcher _raymarcher = new();
  private static Shader? _finalShader;
  private static Shader? _postProcessorShader;
  /// <summary>
  /// Started when the class initializes; its elapsed seconds feed iTime to the raymarcher and both
  /// shaders, and LoadVisualization restarts it so a new item starts at time zero.
  /// </summary>
  private static readonly Stopwatch _stopwatch = Stopwatch.StartNew();
  private static Framebuffer? _precalcFrameBuffer;
  /// <summary>
  /// Set from the loaded item's SkipPostProcessor; it decides whether the second pass runs and
  /// which texture the final pass samples.
  /// </summary>
  private static bool UsePostProcessor { get; set; } = true;
  private static Framebuffer? _postProcessorFrameBuffer;
  private static Vector2 _wndSize;
  private static bool IsLoading { get; set; }

  public static void Init(int masterFbo)
  {
    MasterFbo = masterFbo;
    _raymarcher.Init();

    // The saved LastShader is matched by ShaderFile; if there is no match, or no saved name, the
    // ActiveShaderIndex entry is used when in range, otherwise nothing is loaded.
    if (!string.IsNullOrEmpty(HeliumGlobal.Instance.LastShader))
    {
      var shader = AvailableShaders.Shaders.FirstOrDefault(x => x.ShaderFile == HeliumGlobal.Instance.LastShader);
      if (shader != null)
      {
        Raymarcher.LoadVisItem(shader);
      }
      else if (ShaderCycler.ActiveShaderIndex < AvailableShaders.Shaders.Count)
      {
        Raymarcher.LoadVisItem(AvailableShaders.Shaders[ShaderCycler.ActiveShaderIndex]);
      }
    }
    else if (ShaderCycler.ActiveShaderIndex < AvailableShaders.Shaders.Count)
    {
      Raymarcher.LoadVisItem(AvailableShaders.Shaders[ShaderCycler.ActiveShaderIndex]);
    }

    // Without the vertex shader both shaders stay null, so Render only runs the raymarcher pass.
    if (!File.Exists(ShaderHelper.DefaultVertShader))
    {
      System.Windows.MessageBox.Show($@"Error, cannot find vertex shader: {ShaderHelper.DefaultVertShader}");
    }
    else
    {
      _postProcessorShader = new Shader(ShaderHelper.DefaultVertShader, ShaderHelper.DefaultPostProcessorShader);
      _finalShader = new Shader(ShaderHelper.DefaultVertShader, ShaderHelper.DefaultFinalShader);
    }

    // Fixed starting size, used until WndSize or ForceSetSize resizes the buffers.
    _precalcFrameBuffer = new Framebuffer();
    _precalcFrameBuffer.Create(1440, 810);
    _postProcessorFrameBuffer = new Framebuffer();
    _postProcessorFrameBuffer.Create(1440, 810);
  }

  public static Vector2 WndSize
  {
    get => _wndSize;
    set
    {
      // The new size is stored only once the framebuffers exist, so setting the same size after
      // Init still resizes. With a scale of 0.5, a 1920x1080 window gives 960x540 buffers.
      if (value.X != _wndSize.X || value.Y != _wndSize.Y)
      {
        if (_precalcFrameBuffer == null || _postProcessorFrameBuffer == null)
        {
          return;
        }

        _wndSize = value;
        var width = (int)(_wndSize.X * ShaderHelper.Scale);
        var height = (int)(_wndSize.Y * ShaderHelper.Scale);
        _precalcFrameBuffer.SetSize(width, height);
        _postProcessorFrameBuffer.SetSize(width, height);
      }
    }
  }

  /// <summary>
  /// Same resize as the setter but without the equality check, so a changed ShaderHelper.Scale
  /// reaches the framebuffers even when the window size is unchanged.
  /// </summary>
  public static void ForceSetSize(Vector2 size)
  {
    if (_precalcFrameBuffer == null || _postProcessorFrameBuffer == null)
    {
      return;
    }
    _wndSize = size;
    var width = (int)(_wndSize.X * ShaderHelper.Scale);
    var height = (int)(_wndSize.Y * ShaderHelper.Scale);
    _precalcFrameBuffer.SetSize(width, height);
    _postProcessorFrameBuffer.SetSize(width, height);
  }

  public static void Render()
  {
    if (IsLoading)
    {
      return;
    }

    // The unscaled size is for the final viewport; the scaled size is for both offscreen passes.
    var width = (int)_wndSize.X;
    var height = (int)_wndSize.Y;

    var scaledWidth = (int)(_wndSize.X * ShaderHelper.Scale);
    var scaledHeight = (int)(_wndSize.Y * ShaderHelper.Scale);
    Vector2 resolution = new(scaledWidth, scaledHeight);

    // The null-forgiving operator assumes Init has created the framebuffer.
    GL.BindFramebuffer(FramebufferTarget.Framebuffer, _precalcFrameBuffer!.FBO);
    GL.Viewport(0, 0, scaledWidth, scaledHeight);
    GL.Disable(EnableCap.DepthTest);
    _raymarcher.Render((float)_stopwatch.Elapsed.TotalSeconds, resolution);

    if (UsePostProcessor && _postProcessorShader != null)
    {
      GL.BindFramebuffer(FramebufferTarget.Framebuffer, _postProcessorFrameBuffer!.FBO);
      GL.Viewport(0, 0, scaledWidth, scaledHeight);
      GL.Disable(EnableCap.DepthTest);

      _postProcessorShader.Use();

      _postProcessorShader.SetFloat("iTime", (float)_stopwatch.Elapsed.TotalSeconds);
      _postProcessorShader.SetVec2("iResolution", resolution);
      // Sampler index 0 matches the Texture0 unit bound below; six vertices draw two triangles.
      _postProcessorShader.SetInt("renderTexture", 0);

      GL.ActiveTexture(TextureUnit.Texture0);
      GL.BindTexture(TextureTarget.Texture2D, _precalcFrameBuffer.TCB);
      GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
    }

    if (_finalShader != null)
    {
      GL.BindFramebuffer(FramebufferTarget.Framebuffer, MasterFbo);
      GL.Viewport(0, 0, width, height);
      GL.Disable(EnableCap.DepthTest);

      _finalShader.Use();

      _finalShader.SetFloat("iTime", (float)_stopwatch.Elapsed.TotalSeconds);
      // The final pass gets the unscaled window size as iResolution, unlike the scaled value given
      // to the earlier passes.
      _finalShader.SetVec2("iResolution", WndSize);
      _finalShader.SetInt("SamplerTexture", 0);

      GL.ActiveTexture(TextureUnit.Texture0);
      // Samples the post-processor output when that pass is enabled, otherwise the raymarcher
      // output directly.
      GL.BindTexture(TextureTarget.Texture2D, UsePostProcessor ? _postProcessorFrameBuffer!.TCB : _precalcFrameBuffer.TCB);
      GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
    }
  }

  public static void AssignAlbumPicture(string filename)
  {
    _raymarcher.AssignAlbumPicture(filename);
  }

  public static void LoadFragmentShader(string filename)
  {
    // Render skips frames for the duration of the load.
    IsLoading = true;
    Raymarcher.LoadFragmentShader(filename);
    IsLoading = false;
  }

  public static void LoadVisualization(VisItem? item)
  {
    // Skip if no shader is available
    if (item == null)
    {
      return;
    }

    // Check for custom final shader
    var finalShader = string.IsNullOrEmpty(item.FinalShaderFile)
      ? ShaderHelper.DefaultFinalShader
      : Path.Combine(TalrofenHelpers.AppShadersFolder, item.FinalShaderFile);

    // Skip if final shader is not available
    if (!File.Exists(finalShader))
    {
      return;
    }

    // IsLoading is reset even if shader creation throws, so Render keeps drawing afterwards.
    IsLoading = true;
    try
    {
      // The old final shader is stopped before the new one replaces it.
      _finalShader?.Stop();
      _finalShader = new Shader(ShaderHelper.DefaultVertShader, finalShader);

      Raymarcher.LoadVisItem(item);
      // When SkipPostProcessor is true the second pass is skipped and the final pass reads the
      // raymarcher texture.
      UsePostProcessor = !item.SkipPostProcessor;

      _stopwatch.Restart();
    }
    finally
    {
      IsLoading = false;
    }
  }
}

/// <summary>
/// Holds a GL texture name and the size and format it was last allocated with.
/// </summary>
public class Texture
{
  public enum TextureDimension
  {
    Undefined = 0, One = 1, Two = 2, Three = 3
  }

  /// <summary>
  /// Zero until a constructor or Load creates a texture; the parameterless constructor leaves
  /// Dimension Undefined, so MutableAllocate then does nothing.
  /// </summary>
  public int ID;
  public readonly GL4.TextureTarget Target;
  public readonly TextureDimension Dimension;
  public int Width { get; private set; }
  public int Height { get; private set; }
  public int Depth { get; private set; }
  public GL4.PixelInternalFormat PixelInternalFormat { get; private set; }

  public Texture() { }

  public Texture(GL4.TextureTarget2d textureTarget2D)
  {
    Target = (GL4.TextureTarget)textureTarget2D;
    Dimension = TextureDimension.Two;
    // CreateTextures fixes the texture's target at creation, unlike GenTextures in Load.
    GL4.GL.CreateTextures(Target, 1, out ID);
  }

  /// <summary>
  /// Direct state access calls act on ID without binding it first.
  /// </summary>
  public void SetFilter(GL4.TextureMinFilter minFilter, GL4.TextureMagFilter magFilter)
  {
    GL4.GL.TextureParameter(ID, GL4.TextureParameterName.TextureMinFilter, (int)minFilter);
    GL4.GL.TextureParameter(ID, GL4.TextureParameterName.TextureMagFilter, (int)magFilter);
  }

  public void Bind()
  {
    GL4.GL.BindTexture(Target, ID);
  }

  /// <summary>
  /// Allocates storage without uploading data, since the pointer is zero; the sizes and format are
  /// recorded only for dimensions One to Three.
  /// </summary>
  public void MutableAllocate(int width, int height, int depth, GL4.PixelInternalFormat pixelInternalFormat)
  {
    Bind();
    switch (Dimension)
    {
      case TextureDimension.One:
        GL4.GL.TexImage1D(Target, 0, pixelInternalFormat, width, 0, GL4.PixelFormat.Rgba, GL4.PixelType.Float, IntPtr.Zero);
        Width = width;
        break;
      case TextureDimension.Two:
        if (Target == GL4.TextureTarget.TextureCubeMap)
        {
          // The six cube face targets are consecutive enum values, so PositiveX plus 0 to 5 covers
          // every face.
          for (var i = 0; i < 6; i++)
          {
            GL4.GL.TexImage2D(GL4.TextureTarget.TextureCubeMapPositiveX + i, 0, pixelInternalFormat, width, height, 0, GL4.PixelFormat.Rgba, GL4.PixelType.Float, IntPtr.Zero);
          }
        }
        else
        {
          GL4.GL.TexImage2D(Target, 0, pixelInternalFormat, width, height, 0, GL4.PixelFormat.Rgba, GL4.PixelType.Float, IntPtr.Zero);
        }
        Width = width;
        Height = height;
        break;
      case TextureDimension.Three:
        GL4.GL.TexImage3D(Target, 0, pixelInternalFormat, width, height, depth, 0, GL4.PixelFormat.Rgba, GL4.PixelType.Float, IntPtr.Zero);
        Width = width;
        Height = height;
        Depth = depth;
        break;
      default:
        return;
    }
    PixelInternalFormat = pixelInternalFormat;
  }

  /// <summary>
  /// Binds to the numbered unit directly, with no ActiveTexture call.
  /// </summary>
  public void AttachSampler(int unit)
  {
    GL4.GL.BindTextureUnit(unit, ID);
  }

  public void Load(string filename)
  {
    using var image = SixLabors.ImageSharp.Image.Load<SixLabors.ImageSharp.PixelFormats.Rgba32>(filename);
    // The flip puts the image's bottom row first, matching GL's bottom-left texture origin.
    image.Mutate(x => x.Flip(SixLabors.ImageSharp.Processing.FlipMode.Vertical));

    // Four bytes per Rgba32 pixel; a 256x128 image needs 131072 bytes.
    var pixelData = new byte[4 * image.Width * image.Height];
    image.CopyPixelDataTo(pixelData);

    Width = image.Width;
    Height = image.Height;

    // Load always generates a new texture name and overwrites ID, so a texture created before is
    // deleted first.
    if (ID != 0)
    {
      GL4.GL.DeleteTexture(ID);
    }
    GL4.GL.GenTextures(1, out ID);
    // Load always uses Texture2D, whatever Target the instance was constructed with.
    GL4.GL.BindTexture(GL4.TextureTarget.Texture2D, ID);

    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureWrapS, (int)GL4.TextureWrapMode.Repeat);
    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureWrapT, (int)GL4.TextureWrapMode.Repeat);

    // Nearest minification needs no mipmaps, and none are generated here.
    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureMinFilter, (int)GL4.TextureMinFilter.Nearest);
    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureMagFilter, (int)GL4.TextureMagFilter.Linear);

    GL4.GL.TexImage2D(GL4.TextureTarget.Texture2D, 0, GL4.PixelInternalFormat.Rgba, image.Width, image.Height, 0, GL4.PixelFormat.Rgba, GL4.PixelType.UnsignedByte, pixelData);
  }

  /// <summary>
  /// Binds to Texture2D rather than Target, on the unit given, which defaults to Texture0.
  /// </summary>
  public void BindTexture(GL4.TextureUnit unit = GL4.TextureUnit.Texture0)
  {
    GL4.GL.ActiveTexture(unit);
    GL4.GL.BindTexture(GL4.TextureTarget.Texture2D, ID);
  }
}
