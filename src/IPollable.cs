/*
 * Declares one parameterless Notify method through which an implementer is signalled.
 */
using System.Windows;
using System.Windows.Controls;

internal interface IPollable {
    void Notify();
}
