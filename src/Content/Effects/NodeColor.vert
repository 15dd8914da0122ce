// NodeColor vertex shader (GLSL 1.10, MonoGame DesktopGL conventions; packed by pack_nodecolor.py).
// vs_uniforms_vec4 holds World (0-3), View (4-7) and Projection (8-11), each stored as its four
// columns, so a row vector times the XNA matrix is one dot product per column.
uniform vec4 vs_uniforms_vec4[12];
uniform vec4 posFixup;
attribute vec4 vs_v0; // Position
attribute vec4 vs_v1; // Normal
attribute vec4 vs_v2; // TextureCoordinate
varying vec4 vTexCoord;
varying vec3 vNormal;

vec4 mul(vec4 v, int m)
{
    return vec4(dot(v, vs_uniforms_vec4[m]), dot(v, vs_uniforms_vec4[m + 1]),
                dot(v, vs_uniforms_vec4[m + 2]), dot(v, vs_uniforms_vec4[m + 3]));
}

void main()
{
    gl_Position = mul(mul(mul(vec4(vs_v0.xyz, 1.0), 0), 4), 8);
    vNormal = mul(vec4(vs_v1.xyz, 0.0), 0).xyz;
    vTexCoord = vs_v2;
    // MonoGame's fix-up: flip y for render targets, half-pixel offset, D3D depth range to GL.
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
