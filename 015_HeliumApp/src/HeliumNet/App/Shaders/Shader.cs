/*
 * Wraps one OpenGL program built from a vertex shader file and a fragment shader file. The
 * constructor reads both sources, compiles them, links the program and keeps only its handle.
 * Callers then call Use to bind the program and the Set methods to write uniforms. Stop or Dispose
 * deletes the program, and both need the GL context to be current on the calling thread.
 */
using System;
using System.IO;
using OpenTK.Graphics.OpenGL;
using OpenTK.Mathematics;

namespace HeliumNet.App.Shaders;
public class Shader : IDisposable // https://opentk.net/learn/chapter1/3-hello-shaders.html
{
    private int Handle;
    private string? vertex;
    private string? fragment;

    public Shader(string vertexPath, string fragmentPath)
    {
        this.vertex = vertexPath;
        this.fragment = fragmentPath;
        string vertexShaderSource = File.ReadAllText(vertexPath);
        string fragmentShaderSource = File.ReadAllText(fragmentPath);

        var vShader = GL.CreateShader(ShaderType.VertexShader);
        GL.ShaderSource(vShader, vertexShaderSource);

        var fShader = GL.CreateShader(ShaderType.FragmentShader);
        GL.ShaderSource(fShader, fragmentShaderSource);

        // Compile the vertex shader
        GL.CompileShader(vShader);

        GL.GetShader(vShader, ShaderParameter.CompileStatus, out int success);
        if (success == 0)
        {
            string infoLog = GL.GetShaderInfoLog(vShader);
        }

        // Compile the fragment shader
        GL.CompileShader(fShader);
        GL.GetShader(fShader, ShaderParameter.CompileStatus, out success);
        if (success == 0)
        {
            string infoLog = GL.GetShaderInfoLog(fShader);
        }

        Handle = GL.CreateProgram();

        GL.AttachShader(Handle, vShader);
        GL.AttachShader(Handle, fShader);

        GL.LinkProgram(Handle);

        // Check for linking errors
        GL.GetProgram(Handle, GetProgramParameterName.LinkStatus, out success);
        if (success == 0)
        {
            string? infoLog = GL.GetProgramInfoLog(Handle);
        }
        // After linking, the program no longer needs the shader objects, so they are detached and
        // deleted and only the program handle is kept.
        GL.DetachShader(Handle, vShader);
        GL.DetachShader(Handle, fShader);
        GL.DeleteShader(fShader);
        GL.DeleteShader(vShader);
    }

    public void Stop()
    {
        // https://stackoverflow.com/questions/10965476/should-i-dispose-shaders-and-programs-in-opentk/25456651#25456651
        GL.DeleteProgram(Handle);
        // Setting disposedValue turns a later Dispose into a no-op, so the program is not deleted
        // twice.
        disposedValue = true;
        Handle = 0;
    }

    private bool disposedValue;
    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            // Handle is 0 after Stop, so in that case nothing is deleted.
            if (Handle > 0)
            {
                GL.DeleteProgram(Handle);
                disposedValue = true;
            }
        }
    }

    ~Shader()
    {
        // The finalizer thread has no current GL context, so the program cannot be deleted here.
        if (Handle > 0 && !disposedValue)
        {
            Console.WriteLine("Shader program was not disposed before finalization.");
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void Use()
    {
        GL.UseProgram(Handle);
    }

    /// <summary>
    /// Each setter looks up the uniform location by name on every call. glUniform writes to the
    /// currently bound program, so Use must come first. An unknown name gives location -1, which GL
    /// ignores.
    /// </summary>
    public void SetFloat(string name, float value)
    {
        GL.Uniform1(GL.GetUniformLocation(Handle, name), value);
    }

    public void SetVec2(string name, Vector2 value)
    {
        GL.Uniform2(GL.GetUniformLocation(Handle, name), value);
    }

    public void SetInt(string name, int value)
    {
        GL.Uniform1(GL.GetUniformLocation(Handle, name), value);
    }
}
