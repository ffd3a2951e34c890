namespace C1.WPF.C1Schedule
{
  /// <summary>
  /// Defines mathematical operations which can be applied to operands (which are typically <see cref="System.Double"/> values).
  /// </summary>
  public enum ArithmeticOperationEnum
  {
    /// <summary>
    /// Indicates an addition operation.
    /// </summary>
    Add,
    /// <summary>
    /// Indicates a substraction operation.
    /// </summary>
    Subtract,
    /// <summary>
    /// Indicates a multiplication operation.
    /// </summary>
    Multiply,
    /// <summary>
    /// Indicates a division operation.
    /// </summary>
    Divide,
    /// <summary>
    /// Indicates a modulus operation.
    /// </summary>
    Modulus,
  }
}
