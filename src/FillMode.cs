/// <summary>
/// How a photo meets its paper: Fit crops the image to the paper's ratio (ComputeFitRegion), Fill
/// puts the whole image on a canvas of the paper's ratio (ComputeCropRegion). Fit, the first
/// member, is every new item's mode.
/// </summary>
public enum FillMode {
    Fit, Fill
}
