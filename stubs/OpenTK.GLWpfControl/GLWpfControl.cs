// Stand-in for OpenTK.GLWpfControl (namespace OpenTK.Wpf): the control the desktop's shader
// visualisation draws into. A plain renderer: Start makes no GL context (there is no GPU here), so
// Framebuffer stays 0 (the default framebuffer); it raises Ready once and then Render on every WPF
// frame while the control is visible, as the real control does, with the time since the last frame.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;

namespace OpenTK.Wpf
{
    /// <summary>The OpenGL version asked for.</summary>
    public class GLWpfControlSettings
    {
        public int MajorVersion { get; set; }

        public int MinorVersion { get; set; }
    }

    public class GLWpfControl : FrameworkElement
    {
        private readonly Stopwatch _frameTime = new Stopwatch();

        public event Action Ready;

        public event Action<TimeSpan> Render;

        public int Framebuffer { get; private set; }

        private GLWpfControlSettings _settings;

        public void Start(GLWpfControlSettings settings)
        {
            if (_settings != null)
            {
                throw new InvalidOperationException("Start may only be called once.");
            }

            _settings = settings;
            Ready?.Invoke();
            _frameTime.Start();
            CompositionTarget.Rendering += OnRendering;
        }

        private void OnRendering(object sender, EventArgs e)
        {
            if (!IsVisible)
            {
                return;
            }

            TimeSpan delta = _frameTime.Elapsed;
            _frameTime.Restart();
            Render?.Invoke(delta);
        }
    }
}
