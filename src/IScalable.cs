/*
 * Declares scaling by an explicit factor and a parameterless overload whose scaling the
 * implementer defines.
 */
using System.Windows;
using System.Windows.Controls;

internal interface IScalable {
    void Scale(double factor);
    void Scale();
}
