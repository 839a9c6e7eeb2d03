/*
 * Argument object for cloud script functions that take a single value, such as setPlayerTag and
 * removePlayerTag; the value is sent under the field name Value.
 */
using System;

[Serializable]
public class F_Param<T>
{
    public T Value;

    public F_Param(T value)
    {
        Value = value;
    }
}
