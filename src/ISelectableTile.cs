using IXRIVEX.Auxiliar.Controllers;
using IXRIVEX.Auxiliar.Utils;
using System;

/// <summary>
/// A tile told of a removal by index, or of a new file for a request id.
/// </summary>
public interface ISelectableTile {
    void ShiftAfterRemoval(int removedIndex);
    void UpdateImageForRequest(Guid id, string path);
}
