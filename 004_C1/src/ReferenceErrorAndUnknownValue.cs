/// <summary>
/// Error value produced by an invalid cell reference.
/// </summary>
internal class ReferenceError : ErrorValueBase
{
    /// <summary>
    /// Initializes a new instance of a ReferenceError.
    /// </summary>
    public ReferenceError(Workbook workbook)
        : base(workbook)
    {
    }

    /// <summary>
    /// Initializes a new instance of a ReferenceError with a text.
    /// </summary>
    public ReferenceError(Workbook workbook, string text)
        : base(workbook, text)
    {
    }

    /// <summary>
    /// Reports the reference-error kind, which sets this value apart from other error values.
    /// </summary>
    public override ValueKind Kind()
    {
        return ValueKind.ReferenceError;
    }

    /// <summary>
    /// Always shows "#REF!", even when the constructor was given a text.
    /// </summary>
    public override string Text()
    {
        return "#REF!";
    }
}

/// <summary>
/// Value whose kind is not known.
/// </summary>
internal class UnknownValue : ValueBase
{
    /// <summary>
    /// Initializes a new instance of an UnknownValue.
    /// </summary>
    public UnknownValue(Workbook workbook)
        : base(workbook)
    {
    }

    /// <summary>
    /// Initializes a new instance of an UnknownValue with a text.
    /// </summary>
    public UnknownValue(Workbook workbook, string text)
        : base(workbook, text)
    {
    }

    /// <summary>
    /// Reports Unknown because this value's kind is not known.
    /// </summary>
    public override ValueKind Kind()
    {
        return ValueKind.Unknown;
    }

    /// <summary>
    /// Always shows "?", whatever text the constructor received.
    /// </summary>
    public override string Text()
    {
        return "?";
    }
}
