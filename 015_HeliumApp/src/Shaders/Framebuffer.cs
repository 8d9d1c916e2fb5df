using System;
using GL4 = OpenTK.Graphics.OpenGL4;

namespace Helium.App.Shaders;

/// <summary>
/// An off-screen render target of the shader scene: a framebuffer object (FBO) with one colour texture (TCB) that
/// the scene renders into and the next pass samples.
/// </summary>
public class Framebuffer
{
  public int FBO { get; private set; }

  public int TCB { get; private set; }

  /// <summary>
  /// Creates the framebuffer and its colour texture at the given size (linear filtering, the texture attached as
  /// colour attachment 0); the default framebuffer is bound again afterwards.
  /// </summary>
  public void Create(int width, int height)
  {
    GL4.GL.GenFramebuffers(1, out int fbo);
    FBO = fbo;
    GL4.GL.BindFramebuffer(GL4.FramebufferTarget.Framebuffer, FBO);

    GL4.GL.GenTextures(1, out int tcb);
    TCB = tcb;
    SetSize(width, height);
    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureMinFilter, (int)GL4.TextureMinFilter.Linear);
    GL4.GL.TexParameter(GL4.TextureTarget.Texture2D, GL4.TextureParameterName.TextureMagFilter, (int)GL4.TextureMagFilter.Linear);
    GL4.GL.FramebufferTexture2D(GL4.FramebufferTarget.Framebuffer, GL4.FramebufferAttachment.ColorAttachment0, GL4.TextureTarget.Texture2D, TCB, 0);

    GL4.GL.BindFramebuffer(GL4.FramebufferTarget.Framebuffer, 0);
  }

  /// <summary>
  /// Gives the colour texture a new size (its content is undefined until the next render).
  /// </summary>
  public void SetSize(int width, int height)
  {
    GL4.GL.BindTexture(GL4.TextureTarget.Texture2D, TCB);
    GL4.GL.TexImage2D(GL4.TextureTarget.Texture2D, 0, GL4.PixelInternalFormat.Rgba, width, height, 0, GL4.PixelFormat.Rgba, GL4.PixelType.UnsignedByte, IntPtr.Zero);
  }
}
