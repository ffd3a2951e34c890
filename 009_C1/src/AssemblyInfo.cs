using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Resources;
using System.Security;

// General Information
[assembly: AssemblyTitle("C1.UWP.C1Schedule.Design")]
[assembly: AssemblyDescription("C1.UWP.C1Schedule.Design")]
#if GRAPECITY
[assembly: AssemblyCompany("GrapeCity, Inc.")]
#else
[assembly: AssemblyCompany("VelteNor a division of GrapeCity")]
#endif
[assembly: AssemblyProduct("C1.UWP.C1Schedule.Design")]
[assembly: AssemblyCopyright("Copyright © GrapeCity  2002-2015")]
[assembly: System.Resources.NeutralResourcesLanguage("en-US")]
[assembly: AssemblyVersion(C1.Util.Licensing.ProductInfo.AssemblyVersion)]
[assembly: AssemblyFileVersion(C1.Util.Licensing.ProductInfo.FileVersion)]
[assembly: AssemblyInformationalVersion(C1.Util.Licensing.ProductInfo.Version)]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyKeyFile("")]
[assembly: CLSCompliant(true)]
[assembly: AssemblyTrademark("")]
[assembly: ComVisible(false)]
[assembly: SecurityTransparent]
[assembly: AllowPartiallyTrustedCallers]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCulture("")]
[assembly: Guid("7cfee0e1-e151-4614-bcfc-7cde4245a1ee")]
