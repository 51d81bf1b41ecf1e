// Replacement for the maker's UI toolkit: how a size is corrected to an aspect ratio.
public enum AspectCorrection
{
    /// <summary>The largest size of that aspect that fits inside the given size.</summary>
    Fit,
    /// <summary>The smallest size of that aspect that covers the given size.</summary>
    Fill
}
