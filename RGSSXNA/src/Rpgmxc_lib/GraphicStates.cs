/*
 * Pre-built XNA sampler, rasterizer and blend states that drawing code sets on the graphics device
 * instead of building new ones for each draw. They cover repeated or point-sampled textures,
 * scissor clipping, colour tints, and per-channel max, min, add or subtract blends for light maps.
 * Being static fields, each state object is created once and shared by all users of the class. XNA
 * locks a state object once it is bound to a device, so these shared instances must not be changed
 * after first use.
 */
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Rpgmxc_lib
{
    static class GraphicStates
    {
        /// <summary>
        /// Wrap repeats the texture outside the 0..1 range on both axes, e.g. a coordinate of 1.25
        /// samples the same texel as 0.25; the filter keeps its default.
        /// </summary>
        internal static SamplerState wrappingSampler = new SamplerState { AddressU=TextureAddressMode.Wrap, AddressV = TextureAddressMode.Wrap};
        /// <summary>
        /// Uses the built-in PointClamp instance rather than a new object: nearest-texel sampling
        /// with coordinates clamped to the edge, so scaled pixels stay sharp.
        /// </summary>
        internal static SamplerState CompatiblePointSampler = SamplerState.PointClamp;
        /// <summary>
        /// Clipping only applies while this state is active, and then only to the device's
        /// ScissorRectangle; pixels outside it are discarded.
        /// </summary>
        internal static RasterizerState ScissorTestRasterizer = new RasterizerState { ScissorTestEnable = true };
        /// <summary>
        /// Tint passes add or subtract a colour only where the picture is drawn (scaled by its
        /// alpha, as colours are premultiplied), leaving alpha as it is.
        /// </summary>
        internal static BlendState tintAdd = new BlendState { ColorSourceBlend = Blend.DestinationAlpha, ColorDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.Zero, AlphaDestinationBlend = Blend.One };
        /// <summary>
        /// ReverseSubtract takes away the tint scaled by destination alpha: with alpha 0.5, colour
        /// 0.8 and tint 0.4 the result is 0.8 - 0.4 * 0.5 = 0.6, clamped at 0.
        /// </summary>
        internal static BlendState tintSubtract = new BlendState { ColorSourceBlend = Blend.DestinationAlpha, ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.ReverseSubtract, AlphaSourceBlend = Blend.Zero, AlphaDestinationBlend = Blend.One };

        #region LightingMode
        /// <summary>
        /// All light-map states use factor One on both sides, so each is a pure per-channel Max,
        /// Min, Add or ReverseSubtract of source and destination.
        /// </summary>
        internal static BlendState lightMapMaxMax = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Colour keeps the darker value and alpha the larger: a destination of 0.6 (alpha 0.3)
        /// under a source of 0.2 (alpha 0.8) gives 0.2 and 0.8.
        /// </summary>
        internal static BlendState lightMapMinMax = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Max,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Colour adds while alpha uses ReverseSubtract, destination minus source, clamped at 0.
        /// </summary>
        internal static BlendState lightMapAddSub = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Channels sum and saturate on an 8-bit target, e.g. 0.7 + 0.5 stores 1.0.
        /// </summary>
        internal static BlendState lightMapAdd = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Colour keeps the brighter value while alpha keeps the smaller one.
        /// </summary>
        internal static BlendState lightMapMaxMin = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Max,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Colour and alpha both keep the minimum, so the source can only darken or lower alpha.
        /// </summary>
        internal static BlendState lightMapMinMin = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Min,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Min,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// ReverseSubtract computes destination minus source, darkening what is already drawn.
        /// </summary>
        internal static BlendState blendSubtract = new BlendState
        {
            ColorDestinationBlend= Blend.One,
            ColorBlendFunction=BlendFunction.ReverseSubtract,
            ColorSourceBlend=Blend.One,
            AlphaBlendFunction = BlendFunction.ReverseSubtract,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };

        /// <summary>
        /// Same settings as lightMapAdd, but held in a separate instance.
        /// </summary>
        internal static BlendState blendAdd = new BlendState
        {
            ColorDestinationBlend = Blend.One,
            ColorBlendFunction = BlendFunction.Add,
            ColorSourceBlend = Blend.One,
            AlphaBlendFunction = BlendFunction.Add,
            AlphaDestinationBlend = Blend.One,
            AlphaSourceBlend = Blend.One
        };
        #endregion
    }
}
