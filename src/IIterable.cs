/*
 * Declares a factory whose Create method returns an IDisposableSource for the caller to use.
 */
using Microsoft.Win32;

internal interface IIterable {
    IDisposableSource Create();
}
