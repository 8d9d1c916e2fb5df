#version 140

// The final pass: the picture of the passes before (SamplerTexture, unit 0), drawn at the
// window's size.

uniform sampler2D SamplerTexture;

in vec2 texCoord;
out vec4 fragColor;

void main()
{
    fragColor = vec4(texture(SamplerTexture, texCoord).rgb, 1.0);
}
