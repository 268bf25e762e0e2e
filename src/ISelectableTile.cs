using IXRIVEX.Auxiliar.Controllers;
using IXRIVEX.Auxiliar.Utils;
using System;

/// <summary>
/// Two Update overloads: one integer, or an id with name.
/// </summary>
public interface ISelectableTile {
    void Update(int value);
    void Update(Guid id, string name);
}
