#version 140

// Spectrum: the playing track's spectrum as 64 bars over its dimmed album cover, with the
// waveform as a line across the middle. fft_texture holds 4096 magnitudes (0 to 1, low
// frequencies first), wave_texture 4096 samples around 0.5
// (sample + 0.5, so full scale spans -0.5 to 1.5 and is halved to fit), album_texture the cover.

uniform float iTime;
uniform vec2 iResolution;
uniform sampler2D fft_texture;
uniform sampler2D wave_texture;
uniform sampler2D album_texture;

out vec4 fragColor;

void main()
{
    vec2 uv = gl_FragCoord.xy / iResolution;
    vec3 colour = texture(album_texture, uv).rgb * 0.3;

    // Each bar shows the lowest quarter of the spectrum, where most of the music lies.
    float bar = floor(uv.x * 64.0) / 64.0;
    float level = texture(fft_texture, vec2(bar * 0.25, 0.5)).r;
    if (uv.y < level && fract(uv.x * 64.0) < 0.8)
    {
        vec3 barColour = mix(vec3(0.0, 0.48, 0.8), vec3(0.41, 0.13, 0.48), uv.y);
        colour = barColour * (0.85 + 0.15 * sin(iTime));
    }

    float wave = 0.5 + (texture(wave_texture, vec2(uv.x, 0.5)).r - 0.5) * 0.5;
    if (abs(uv.y - wave) < 1.5 / iResolution.y)
    {
        colour = vec3(0.95);
    }

    fragColor = vec4(colour, 1.0);
}
