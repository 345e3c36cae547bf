// ToneColor fragment shader. Colours are premultiplied by alpha (textures and color_flash alike).
// tone: R, G, B added (-1..1) after gray (0..1) moves the colour toward its luminance;
// color_flash: mixes toward the flash colour by its alpha; opacity (0..1) multiplies the result.
#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[3]; // color_flash, tone, opacity (x)
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	vec4 flash = ps_uniforms_vec4[0];
	vec4 tone = ps_uniforms_vec4[1];
	c.rgb = mix(c.rgb, vec3(dot(c.rgb, vec3(0.299, 0.587, 0.114))), tone.w);
	c.rgb = clamp(c.rgb + tone.rgb * c.a, 0.0, c.a);
	c.rgb = c.rgb * (1.0 - flash.a) + flash.rgb * c.a;
	gl_FragColor = c * ps_uniforms_vec4[2].x;
}
