/*
 * Draws a full-frame fragment-shader visualisation fed by live audio. Each frame, Render uploads
 * FFT and waveform samples into two 4096×1 float textures, then binds them with the album art and
 * any extra image textures to fixed units that match the shader's sampler uniforms. The shader and
 * extra textures are static and shared by every instance, replaced through LoadFragmentShader or
 * LoadVisItem. The audio and album textures belong to each instance and exist only after Init, so
 * Init must run on a live GL context before Render or AssignAlbumPicture.
 */
using Helium.App.Classes.BassHelpers;
using Helium.App.Infrastructure.Bootstrapper;
using HeliumNet.App.Shaders;
using OpenTK.Graphics.OpenGL4;
using OpenTK.Mathematics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace Helium.App.Shaders;

public class Raymarcher
{
    /// <summary>
    /// Width of both audio textures and the sample count requested from BassRaymarcherFft; each
    /// sample becomes one texel of a 4096×1 row.
    /// </summary>
    private const int FFT_SIZE = 4096;
    private static Shader _shader;
    private static Texture[] _textures;

    private Texture _soundTexture;
    private Texture _waveformTexture;
    private Texture _albumTexture;
    private string _albumFilename;

    private IBassPlayer Player { get; set; }

    public void Init()
    {
        Player = ServiceLocator.Instance.BassPlayer;
        _albumTexture = new Texture();
        _soundTexture = new Texture(TextureTarget2d.Texture2D);
        // Nearest filtering keeps each FFT bin or wave sample distinct instead of blending
        // neighbours when the shader samples between texels.
        _soundTexture.SetFilter(TextureMinFilter.Nearest, TextureMagFilter.Nearest);
        _soundTexture.MutableAllocate(FFT_SIZE, 1, 1, PixelInternalFormat.R32f);

        _waveformTexture = new Texture(TextureTarget2d.Texture2D);
        _waveformTexture.SetFilter(TextureMinFilter.Nearest, TextureMagFilter.Nearest);
        _waveformTexture.MutableAllocate(FFT_SIZE, 1, 1, PixelInternalFormat.R32f);
    }

    public static void LoadFragmentShader(string filename)
    {
        _shader?.Stop();
        _shader = new Shader(ShaderHelper.DefaultVertShader, filename);
    }

    public static void LoadVisItem(VisItem item)
    {
        // The current shader is stopped before the file checks, so if a check fails the old shader
        // is still stopped but left assigned.
        _shader?.Stop();
        var vertFile = ShaderHelper.DefaultVertShader;
        var fragFile = ShaderHelper.ExpandFilename(item.ShaderFile);
        if (File.Exists(vertFile) == false)
        {
            MessageBox.Show(vertFile + " not found");
            return;
        }
        if (File.Exists(fragFile) == false)
        {
            MessageBox.Show(fragFile + " not found");
            return;
        }
        try
        {
            _shader = new Shader(vertFile, fragFile);
        }
        catch (Exception e)
        {
            ServiceLocator.Instance.Log.Warning("Cannot load shader: " + e.Message + "\nVert:" + vertFile + "\nFrag:" + fragFile);
        }
        // Only files that exist are kept, so the array has no empty slots and an item listing
        // three paths with one missing yields two textures on units 3 and 4.
        var attachedTextures = item.AttachedTextures.Where(x => File.Exists(x)).ToArray();
        // GL names of the previous set are deleted before the array is replaced, so switching
        // items does not keep old textures resident.
        foreach (var oldTexture in _textures ?? [])
        {
            GL.DeleteTexture(oldTexture.ID);
        }
        _textures = new Texture[attachedTextures.Length];
        for (var i = 0; i < attachedTextures.Length; i++)
        {
            var texture = attachedTextures[i];
            if (File.Exists(texture) == false)
            {
                continue;
            }
            _textures[i] = new Texture();
            _textures[i].Load(texture);
        }
    }

    public void UpdateSoundTexture()
    {
        // While a track is switching, nothing is uploaded and the textures keep the last frame's
        // data, so the visual freezes instead of reading from a stream in transition.
        if (Player.TrackSwitchInProgress || Player.TrackChangeInProgress) // Squash stupid errors. But at least prev song stated on screen
        {
            return;
        }
        var fft = BassRaymarcherFft.GetFft(FFT_SIZE);
        // Uploads go through unit 0 only as a binding point; Render rebinds every texture to its
        // own unit afterwards.
        GL.ActiveTexture(TextureUnit.Texture0);
        GL.BindTexture(TextureTarget.Texture2D, _soundTexture.ID);
        // TexImage2D reallocates and fills the whole 4096×1 red-float level each frame.
        GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.R32f, FFT_SIZE, 1, 0, PixelFormat.Red, PixelType.Float, fft);

        var waveData = BassRaymarcherFft.GetWaveFormData(FFT_SIZE);
        GL.ActiveTexture(TextureUnit.Texture0);
        GL.BindTexture(TextureTarget.Texture2D, _waveformTexture.ID);
        GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.R32f, FFT_SIZE, 1, 0, PixelFormat.Red, PixelType.Float, waveData);
    }

    /// <summary>
    /// Does nothing until a shader has loaded. iTime and iResolution are passed straight through
    /// from the caller.
    /// </summary>
    public void Render(float time, Vector2 size)
    {
        if (_shader == null)
        {
            return;
        }
        UpdateSoundTexture();
        _shader.Use();
        _shader.SetFloat("iTime", time);
        _shader.SetVec2("iResolution", size);
        // Sampler uniforms are set to unit indices, and the BindTexture calls below must use the
        // same units: 0 FFT, 1 waveform, 2 album, 3 to 6 for texture_0 to texture_3.
        _shader.SetInt("fft_texture", 0);
        _shader.SetInt("wave_texture", 1);
        _shader.SetInt("album_texture", 2);
        _shader.SetInt("texture_0", 3);
        _shader.SetInt("texture_1", 4);
        _shader.SetInt("texture_2", 5);
        _shader.SetInt("texture_3", 6); // Expandable with loops where required

        _soundTexture.BindTexture(TextureUnit.Texture0);
        _waveformTexture.BindTexture(TextureUnit.Texture1);
        _albumTexture.BindTexture(TextureUnit.Texture2);
        for (var i = 0; i < (_textures?.Length ?? 0); i++)
        {
            _textures[i].BindTexture(TextureUnit.Texture3 + i);
        }
        // Six vertices form two triangles.
        GL.DrawArrays(PrimitiveType.Triangles, 0, 6);
    }

    public void AssignAlbumPicture(string filename)
    {
        // A reload happens only when the name changes, and _albumFilename is updated only after a
        // successful load, so a failed file is retried the next time it is passed.
        if (_albumFilename != filename)
        {
            try
            {
                _albumTexture.Load(filename);
                _albumFilename = filename;
            }
            catch (Exception e)
            {
                ServiceLocator.Instance.Log.Warning("(Raymarcher) Cannot load image: " + filename + ", " + e.Message);
            }
        }
    }
}
