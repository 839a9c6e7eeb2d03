/*
 * The answer every cloud script function returns as its FunctionResult: Error is empty on
 * success, otherwise the reason of the refusal; Data carries the function's result, usually JSON
 * text that the caller parses into its own model.
 */
using System;

[Serializable]
public class PFBaseResponse
{
    public string Error;
    public string Data;
}
