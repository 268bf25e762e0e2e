/*
 * Lets a caller show or hide a preview through one boolean method.
 */
using System.Windows;

public interface IPreviewHost {
    void SetPreviewVisible(bool visible);
}
