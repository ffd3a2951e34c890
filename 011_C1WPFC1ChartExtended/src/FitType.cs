namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Specifies types of regression fitting.
    /// </summary>
    public enum FitType
    {
#pragma warning disable 1591
        /// <summary>
        /// N-th order polynom.
        /// </summary>
        Polynom,

        /// <summary>
        /// Expotential type
        /// </summary>
        Exponent,

        /// <summary>
        /// Logarithmic type
        /// </summary>
        Logarithmic,

        /// <summary>
        /// Power type
        /// </summary>
        Power,

        /// <summary>
        /// Fourier series.
        /// </summary>
        Fourier,

        /// <summary>
        /// Minimal x value vertical line.
        /// </summary>
        MinX,

        /// <summary>
        /// Minimal y value horizontal line.
        /// </summary>
        MinY,

        /// <summary>
        /// Maximal x value vertical line.
        /// </summary>
        MaxX,

        /// <summary>
        /// Maximal y value horizontal line.
        /// </summary>
        MaxY,

        /// <summary>
        /// Average x value vertical line.
        /// </summary>
        AverageX,

        /// <summary>
        /// Average y value horizontal line.
        /// </summary>
        AverageY

#pragma warning restore 1591
    }

}
