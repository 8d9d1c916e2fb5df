#version 140

// The vertex shader of every pass (ShaderScene, Raymarcher): each pass draws six vertices with no
// vertex buffer, so the two triangles of a quad covering the target are built from gl_VertexID.
// texCoord runs from 0 to 1 across the target.

out vec2 texCoord;

void main()
{
    const vec2 corners[6] = vec2[6](
        vec2(-1.0, -1.0), vec2(1.0, -1.0), vec2(1.0, 1.0),
        vec2(-1.0, -1.0), vec2(1.0, 1.0), vec2(-1.0, 1.0));

    vec2 position = corners[gl_VertexID];
    texCoord = position * 0.5 + 0.5;
    gl_Position = vec4(position, 0.0, 1.0);
}
