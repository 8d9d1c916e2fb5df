#version 140

// The post pass: the visualisation's picture (renderTexture, unit 0) passed on unchanged.

uniform sampler2D renderTexture;

in vec2 texCoord;
out vec4 fragColor;

void main()
{
    fragColor = texture(renderTexture, texCoord);
}
