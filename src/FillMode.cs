/// <summary>
/// How a photo meets its paper: Fit letterboxes the whole image, Fill crops it to the paper. Fit,
/// the first member, is every new item's mode.
/// </summary>
public enum FillMode {
    Fit, Fill
}
