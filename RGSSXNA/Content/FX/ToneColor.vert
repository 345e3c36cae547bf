// ToneColor vertex shader: SpriteBatch-style quads (position, colour, texture coordinate) through
// Projection. MonoGame names the uniform array and attributes as its effect compiler does;
// posFixup is MonoGame's per-draw fix for render targets and GL depth.
#ifdef GL_ES
precision highp float;
precision mediump int;
#endif

uniform vec4 vs_uniforms_vec4[4]; // Projection, one column of the XNA matrix per vec4
uniform vec4 posFixup;
attribute vec4 vs_v0; // POSITION0
attribute vec4 vs_v1; // COLOR0
attribute vec4 vs_v2; // TEXCOORD0
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	gl_Position = vec4(dot(vs_v0, vs_uniforms_vec4[0]), dot(vs_v0, vs_uniforms_vec4[1]),
		dot(vs_v0, vs_uniforms_vec4[2]), dot(vs_v0, vs_uniforms_vec4[3]));
	vFrontColor = vs_v1;
	vTexCoord0 = vec4(vs_v2.xy, 0.0, 0.0);
	gl_Position.y = gl_Position.y * posFixup.y;
	gl_Position.xy += posFixup.zw * gl_Position.ww;
	gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
