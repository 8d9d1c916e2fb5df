// Stand-in for OpenTK 4's OpenGL bindings (OpenTK.Graphics.OpenGL and .OpenGL4): the GL calls the
// desktop's shader visualisation makes. A plain renderer: no GPU context exists here, so nothing is
// drawn or uploaded. Object names (shaders, programs, textures, framebuffers) are handed out from a counter,
// compile and link report success with an empty log, and every uniform location is -1 (unknown),
// which GL ignores on write. Enum values are the OpenGL constants.
using System;
using System.Threading;
using OpenTK.Mathematics;

namespace OpenTK.Graphics
{
    internal static class GLNames
    {
        private static int _last;

        /// <summary>
        /// One counter serves every kind of object, so no name repeats even across textures,
        /// framebuffers and programs, and deleting never frees a name; in GL these kinds have their
        /// own names, and deleted names may be handed out again.
        /// </summary>
        public static int Next() => Interlocked.Increment(ref _last);
    }
}

namespace OpenTK.Graphics.OpenGL
{
    public enum FramebufferTarget { Framebuffer = 0x8D40 }

    public enum EnableCap { DepthTest = 0x0B71 }

    public enum TextureUnit { Texture0 = 0x84C0 }

    public enum TextureTarget { Texture2D = 0x0DE1 }

    public enum PrimitiveType { Triangles = 0x0004 }

    public enum ShaderType { FragmentShader = 0x8B30, VertexShader = 0x8B31 }

    public enum ShaderParameter { CompileStatus = 0x8B81 }

    public enum GetProgramParameterName { LinkStatus = 0x8B82 }

    public static class GL
    {
        public static void BindFramebuffer(FramebufferTarget target, int framebuffer) { }

        public static void Viewport(int x, int y, int width, int height) { }

        public static void Disable(EnableCap cap) { }

        public static void ActiveTexture(TextureUnit texture) { }

        public static void BindTexture(TextureTarget target, int texture) { }

        public static void DrawArrays(PrimitiveType mode, int first, int count) { }

        public static int CreateShader(ShaderType type) => GLNames.Next();

        public static void ShaderSource(int shader, string source) { }

        public static void CompileShader(int shader) { }

        public static void GetShader(int shader, ShaderParameter pname, out int @params) => @params = 1;

        public static string GetShaderInfoLog(int shader) => string.Empty;

        public static int CreateProgram() => GLNames.Next();

        public static void AttachShader(int program, int shader) { }

        public static void DetachShader(int program, int shader) { }

        public static void LinkProgram(int program) { }

        public static void GetProgram(int program, GetProgramParameterName pname, out int @params) => @params = 1;

        public static string GetProgramInfoLog(int program) => string.Empty;

        public static void DeleteShader(int shader) { }

        public static void DeleteProgram(int program) { }

        public static void UseProgram(int program) { }

        public static int GetUniformLocation(int program, string name) => -1;

        public static void Uniform1(int location, int v0) { }

        public static void Uniform1(int location, float v0) { }

        public static void Uniform2(int location, Vector2 vector) { }
    }
}

namespace OpenTK.Graphics.OpenGL4
{
    public enum TextureTarget
    {
        Texture2D = 0x0DE1,
        TextureCubeMap = 0x8513,
        TextureCubeMapPositiveX = 0x8515
    }

    public enum TextureTarget2d { Texture2D = 0x0DE1 }

    public enum TextureUnit
    {
        Texture0 = 0x84C0,
        Texture1 = 0x84C1,
        Texture2 = 0x84C2,
        Texture3 = 0x84C3
    }

    public enum PixelInternalFormat { Rgba = 0x1908, R32f = 0x822E }

    public enum PixelFormat { Red = 0x1903, Rgba = 0x1908 }

    public enum PixelType { UnsignedByte = 0x1401, Float = 0x1406 }

    public enum TextureParameterName
    {
        TextureMagFilter = 0x2800,
        TextureMinFilter = 0x2801,
        TextureWrapS = 0x2802,
        TextureWrapT = 0x2803
    }

    public enum TextureMinFilter { Nearest = 0x2600, Linear = 0x2601 }

    public enum FramebufferTarget { Framebuffer = 0x8D40 }

    public enum FramebufferAttachment { ColorAttachment0 = 0x8CE0 }

    public enum TextureMagFilter { Nearest = 0x2600, Linear = 0x2601 }

    public enum TextureWrapMode { Repeat = 0x2901 }

    public enum PrimitiveType { Triangles = 0x0004 }

    public static class GL
    {
        /// <summary>
        /// The count n is ignored and a single name is given, as in CreateTextures below, whereas
        /// GL generates n names.
        /// </summary>
        public static void GenTextures(int n, out int textures) => textures = GLNames.Next();

        public static void DeleteTexture(int texture) { }

        public static void GenFramebuffers(int n, out int framebuffers) => framebuffers = GLNames.Next();

        public static void BindFramebuffer(FramebufferTarget target, int framebuffer) { }

        public static void FramebufferTexture2D(FramebufferTarget target, FramebufferAttachment attachment, TextureTarget textarget, int texture, int level) { }

        public static void CreateTextures(TextureTarget target, int n, out int textures) => textures = GLNames.Next();

        public static void ActiveTexture(TextureUnit texture) { }

        public static void BindTexture(TextureTarget target, int texture) { }

        public static void BindTextureUnit(int unit, int texture) { }

        public static void TexParameter(TextureTarget target, TextureParameterName pname, int param) { }

        public static void TextureParameter(int texture, TextureParameterName pname, int param) { }

        public static void TexImage1D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int border, PixelFormat format, PixelType type, IntPtr pixels) { }

        public static void TexImage2D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, IntPtr pixels) { }

        public static void TexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels)
            where T : struct
        {
        }

        public static void TexImage3D(TextureTarget target, int level, PixelInternalFormat internalformat, int width, int height, int depth, int border, PixelFormat format, PixelType type, IntPtr pixels) { }

        public static void DrawArrays(PrimitiveType mode, int first, int count) { }
    }
}
