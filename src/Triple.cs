/*
 * Immutable three-value container with value equality. Equals compares each component with
 * EqualityComparer<T>.Default. GetHashCode combines those same comparers' hashes with fixed
 * multipliers, so equal triples hash alike. The debugger attributes hide the backing fields and
 * keep the debugger from stepping into these members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

internal sealed class Triple<T0, T1, T2>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 third;

    [DebuggerHidden]
    public Triple(T0 t0, T1 t1, T2 t2)
    {
        this.first = t0;
        this.second = t1;
        this.third = t2;
    }
    public T0 First => this.first;
    public T1 Second => this.second;
    public T2 Third => this.third;

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Triple<T0, T1, T2> tuple = obj as Triple<T0, T1, T2>;
        // The same reference is equal at once. Null, or a Triple with other type arguments, makes
        // the as-cast null and returns false.
        return this == tuple || tuple != null && EqualityComparer<T0>.Default.Equals(this.first, tuple.first) && EqualityComparer<T1>.Default.Equals(this.second, tuple.second) && EqualityComparer<T2>.Default.Equals(this.third, tuple.third);
    }

    [DebuggerHidden]
    public override int GetHashCode() => ((-1157854123 + EqualityComparer<T0>.Default.GetHashCode(this.first)) * -1521134295 + EqualityComparer<T1>.Default.GetHashCode(this.second)) * -1521134295 + EqualityComparer<T2>.Default.GetHashCode(this.third);

    [DebuggerHidden]
    public override string ToString()
    {
        object[] args = new object[]
        {
            this.first != null ? this.first.ToString() : null,
            this.second != null ? this.second.ToString() : null,
            this.third != null ? this.third.ToString() : null
        };
        // Null components format as empty text, for example "(1, , x)"; a null provider means the
        // current culture is used.
        return string.Format((IFormatProvider)null, "({0}, {1}, {2})", args);
    }
}
