/*
 * A subclass of the product info attribute, marked obsolete as an error so that any use fails to
 * compile. The one-argument constructor passes null as the first base argument.
 */
using System;
using C1.Util.Licensing;

[Obsolete("Replace with a C1ProductInfoAttribute.", true)]
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
internal class ObsoleteProductInfoAttribute : C1ProductInfoAttribute
{
    public ObsoleteProductInfoAttribute(string v)
        : base(null, v)
    {
    }
    public ObsoleteProductInfoAttribute(string productId, string productName)
        : base(productId, productName)
    {
    }
}
