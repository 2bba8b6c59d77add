namespace SeltaLia
{
    // The positions of the graphics page's effect bars, in the order of each bar's description
    // labels.

    /// <summary>Shadows and reflections.</summary>
    enum GraphicalQuality { Off, Normal, High }

    enum TrackQuality { Lowest, Low, Normal, High }

    enum TexturesQuality { Lowest, Low, Normal }

    enum ShaderQuality { Low, Normal }

    enum DrawDistanceQuality { Low, Normal, High }

    enum ParticleQuality { Off, Low, Normal }

    enum RearViewMirrorQuality { Off, Normal, High }

    enum MudQuality { Off, On }
}
