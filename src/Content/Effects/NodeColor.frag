// NodeColor fragment shader: nodeTexture (ps_s0) lit by one directional light, with the area
// that colorRegionTexture (ps_s1) marks replaced by PlayerColor (ps_uniforms_vec4[0]).
uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
uniform sampler2D ps_s1;
varying vec4 vTexCoord;
varying vec3 vNormal;

void main()
{
    vec3 light = normalize(vec3(0.3, 1.0, 0.5));
    float shade = 0.4 + 0.6 * max(dot(normalize(vNormal), light), 0.0);
    vec3 base = texture2D(ps_s0, vTexCoord.xy).rgb;
    float region = texture2D(ps_s1, vTexCoord.xy).r;
    gl_FragColor = vec4(mix(base, ps_uniforms_vec4[0].rgb, region) * shade, 1.0);
}
