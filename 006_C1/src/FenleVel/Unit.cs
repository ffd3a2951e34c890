/*
 * Unit wraps a LengthBase as a value type: an absolute number with a unit, a percentage of a
 * referenced dimension, or whatever LengthBase.Parse builds from text. Constructors, FromObject
 * and the implicit conversions all funnel into the single _unit field. AsUnit replaces a null
 * field with the predefined empty length, so a default-constructed Unit acts like Unit.Empty.
 * Equality, hashing and text go through the wrapped length. Numeric access and unit conversion
 * first require an absolute length and throw otherwise.
 */
using System;
using System.ComponentModel;

namespace C1.FenleVel
{
  [Serializable]
  [System.ComponentModel.TypeConverter(typeof(Unit.TypeConverter))]
  public struct Unit
  {
    /// <summary>
    /// Null only in a default-constructed struct; every constructor here stores a non-null length.
    /// </summary>
    private LengthBase _unit;

    /// <summary>
    /// Builds the four shared instances once, before any static member is read; UnitPoint's static
    /// Empty relies on Unit.Empty being ready through this.
    /// </summary>
    static Unit()
    {
      s_Auto = new Unit(LengthBase.Auto);
      s_Empty = new Unit(LengthAbs.Predefined.Empty);
      s_LineWidth = new Unit(LengthAbs.Predefined.LineWidth);
      s_BoldLineWidth = new Unit(LengthAbs.Predefined.BoldLineWidth);
    }

    /// <summary>
    /// The designer TypeConverter finds this exact (string) signature by reflection to emit
    /// InstanceDescriptor code, so changing the parameter list silently disables that path.
    /// </summary>
    public Unit(string str)
    {
      // string may be parsed into NameRef which can be resolved into another LengthBase instance
      _unit = LengthBase.Parse(str, true);
    }

    public Unit(double value, UnitTypeEnum unitType)
    {
      _unit = new LengthAbs(value, unitType);
    }

    /// <summary>
    /// Mapping null to the predefined empty length keeps _unit non-null, so the lazy substitution
    /// in AsUnit is only needed for default structs.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Unit(LengthBase lengthBase)
    {
      if (lengthBase == null) {
        _unit = LengthAbs.Predefined.Empty;
      } else {
        _unit = lengthBase;
      }
    }

    /// <summary>
    /// The result is a LengthExp over a LengthRef, not a bare LengthRef, so IsParentWidth,
    /// IsParentHeight and IsParent report false for units built here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Unit(double percent, ReferenceEnum source, DimensionEnum dimension)
    { 
      _unit = new LengthExp(percent, new LengthRef(source, dimension), LengthExp.Percent);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public Unit(double percent, DimensionEnum dimension) : this(percent, ReferenceEnum.Parent, dimension)
    { 
    }

    /// <summary>
    /// Shared by Value and Units, so reading either on a reference or expression length throws
    /// instead of returning a number.
    /// </summary>
    private LengthAbs AsAbs
    {
      get
      {
        var abs = this.AsUnit as LengthAbs;
        if (abs == null) {
          throw new Exception(string.Format(Strings.Unit.Errors.ValueIsNotNumber, this));
        }
        return abs;
      }
    }

    internal bool DependsOnAuto
    { 
      get
      { 
        return _unit.DependsOnAuto;
      }
    }

    public override string ToString()
    {
      return this.AsUnit.ToString();
    }

    /// <summary>
    /// Any two Units whose wrapped lengths compare equal are equal, however they were built; a
    /// non-Unit argument goes to ValueType.Equals, which returns false for another type.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj is Unit) {
        return this.AsUnit.Equals(((Unit)obj).AsUnit);
      } else {
        return base.Equals(obj);
      }
    }

    /// <summary>
    /// Hashes the same wrapped length that Equals compares, keeping equal Units in the same hash
    /// bucket.
    /// </summary>
    public override int GetHashCode()
    {
      return this.AsUnit.GetHashCode();
    }

    /// <summary>
    /// With no DPI available, Pixel is rejected on both sides before converting; the zero DPIs
    /// passed on are unused when neither side is Pixel, e.g. 1 Inch to Point gives 72.
    /// </summary>
    public double ConvertUnit(UnitTypeEnum destUnitType)
    {
      if (destUnitType == UnitTypeEnum.Pixel) {
        throw new Exception(Strings.Unit.Errors.CantConvertToPixels);
      }
      var abs = this.AsUnit as LengthAbs;
      if (abs == null) {
        throw new Exception(Strings.Unit.Errors.UnitIsNotAbs);
      } else if (abs.Units == UnitTypeEnum.Pixel) { 
        throw new Exception(Strings.Unit.Errors.CantConvertFromPixels);
      }
      return Utils.ConvertUnits(abs.Value, abs.Units, destUnitType, 0, 0);
    }

    /// <summary>
    /// Converting to pixels uses destDpi, e.g. 2 Inch at destDpi 96 gives 192. A pixel source is
    /// still refused because no source DPI is given.
    /// </summary>
    public double ConvertUnit(UnitTypeEnum destUnitType, float destDpi)
    {
      var abs = this.AsUnit as LengthAbs;
      if (abs == null) {
        throw new Exception(Strings.Unit.Errors.UnitIsNotAbs);
      } else if (abs.Units == UnitTypeEnum.Pixel) { 
        throw new Exception(Strings.Unit.Errors.CantConvertFromPixels);
      }
      return Utils.ConvertUnits(abs.Value, abs.Units, destUnitType, 0, destDpi);
    }

    /// <summary>
    /// Only overload that accepts a pixel source: 96 Pixel at sourceDpi 96 to Inch gives 1.
    /// </summary>
    public double ConvertUnit(float sourceDpi, UnitTypeEnum destUnitType, float destDpi)
    {
      var abs = this.AsUnit as LengthAbs;
      if (abs == null) {
        throw new Exception(Strings.Unit.Errors.UnitIsNotAbs);
      }
      return Utils.ConvertUnits(abs.Value, abs.Units, destUnitType, sourceDpi, destDpi);
    }

    public double Value
    { 
      get
      { 
        return AsAbs.Value;
      }
    }

    public UnitTypeEnum Units
    { 
      get
      { 
        return AsAbs.Units;
      }
    }

    public bool IsAuto
    { 
      get
      {
        return AsUnit.IsAuto;
      }
    }

    public bool IsAbs
    { 
      get
      { 
        return AsUnit is LengthAbs;
      }
    }

    /// <summary>
    /// Reads _unit directly, so a default struct gives false rather than reaching AsUnit; only a
    /// single-element Parent reference with the Width dimension qualifies.
    /// </summary>
    public bool IsParentWidth
    { 
      get
      {
        var @ref = _unit as LengthRef;
        if (@ref == null) {
          return false;
        } else {
          return 
            (@ref.Elements.Length == 1) &&
            (@ref.Elements[0].Source == ReferenceEnum.Parent) &&
            (@ref.Dimension == DimensionEnum.Width);
        }
      }
    }

    public bool IsParentHeight
    { 
      get
      {
        var @ref = _unit as LengthRef;
        if (@ref == null) {
          return false;
        } else {
          return 
            (@ref.Elements.Length == 1) &&
            (@ref.Elements[0].Source == ReferenceEnum.Parent) &&
            (@ref.Dimension == DimensionEnum.Height);
        }
      }
    }

    /// <summary>
    /// Matches only the Default dimension; parent references to Width or Height are reported by the
    /// two properties above instead.
    /// </summary>
    public bool IsParent
    { 
      get
      {
        var @ref = _unit as LengthRef;
        if (@ref == null) {
          return false;
        } else {
          return 
            (@ref.Elements.Length == 1) &&
            (@ref.Elements[0].Source == ReferenceEnum.Parent) &&
            (@ref.Dimension == DimensionEnum.Default);
        }
      }
    }

    /// <summary>
    /// The write replaces null only in the instance the getter runs on, so a copy taken beforehand
    /// still holds null and repeats the substitution when it is read.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public LengthBase AsUnit
    {
      get
      {
        if (_unit == null) {
          // in default constructor _unit field will not be initialized at first time
          _unit = LengthAbs.Predefined.Empty;              
        }
        return _unit;
      }
    }

    /// <summary>
    /// Order of checks: string, then any numeric primitive (as Default units, so int 5 gives 5
    /// Default), then LengthBase, then Unit, which is rewrapped around its length. Null and every
    /// other type throw.
    /// </summary>
    public static Unit FromObject(object obj)
    {
      if (obj == null) {
        throw new Exception(Strings.Unit.Errors.CantBuildUnitFromNull);
      } else { 
        var str = obj as string;
        if (str != null) {
          return new Unit(str);
        } else if (Utils.IsNumber(obj)) {
          return new Unit(Utils.AsNumber(obj), UnitTypeEnum.Default);
        }
        var length = obj as LengthBase;
        if (length != null) {
          return new Unit(length);
        } else if (obj is Unit) {
          return new Unit(((Unit)obj).AsUnit); 
        }
      }
      throw new Exception(string.Format(Strings.Unit.Errors.CantBuildUnitFromType, obj.GetType()));
    }

    /// <summary>
    /// Uses the same wrapped-length comparison as Equals, so == and Equals never disagree.
    /// </summary>
    public static bool operator == (Unit u1, Unit u2)
    { 
      return u1.AsUnit.Equals(u2.AsUnit);
    }
    public static bool operator != (Unit u1, Unit u2)
    { 
      return !u1.AsUnit.Equals(u2.AsUnit);
    }
    
    /// <summary>
    /// Only an absolute length in Default units converts: Unit 5 gives 5.0, while 2 Inch throws
    /// InvalidCastException.
    /// </summary>
    public static implicit operator double(Unit value)
    { 
      LengthAbs abs = value.AsUnit as LengthAbs;
      if ((abs != null) && (abs.Units == UnitTypeEnum.Default)) {
        return abs.Value;
      } 
      throw new InvalidCastException(string.Format(Strings.Unit.Errors.ValueIsNotNumber, value.AsUnit));
    }
    public static implicit operator string(Unit value)
    { 
      return value.AsUnit.ToString();
    }
    /// <summary>
    /// Numbers become absolute Default-unit lengths, exactly the form the double conversion above
    /// accepts back.
    /// </summary>
    public static implicit operator Unit(double value)
    { 
      return new Unit(new LengthAbs(value, UnitTypeEnum.Default));
    }
    public static implicit operator Unit(int value)
    { 
      return new Unit(new LengthAbs(value, UnitTypeEnum.Default));
    }
    public static implicit operator Unit(string value)
    { 
      return new Unit(value);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static implicit operator Unit(LengthBase value)
    { 
      return new Unit(value);
    }

    /// <summary>
    /// Assigned in the static constructor, not by an initializer, because that constructor builds
    /// all four from predefined lengths.
    /// </summary>
    static Unit s_Auto;
    public static Unit Auto
    { 
      get
      { 
        return s_Auto;
      }
    }
    static Unit s_Empty;
    public static Unit Empty
    { 
      get
      { 
        return s_Empty;
      }
    }
    static Unit s_LineWidth;
    public static Unit LineWidth
    { 
      get
      { 
        return s_LineWidth;
      }
    }
    static Unit s_BoldLineWidth;
    public static Unit BoldLineWidth
    { 
      get
      { 
        return s_BoldLineWidth;
      }
    }

    /// <summary>
    /// Strings go through LengthBase.Parse, and text comes back through ToString. CanConvertTo adds
    /// InstanceDescriptor so designers can serialize a Unit as a call to the string constructor.
    /// </summary>
    public class TypeConverter : TypeConverterBase
    { 
      protected override object ObjFromString(string str)
      {
        return new Unit(LengthBase.Parse(str, true));
      }

      protected override string StringFromObj(object o)
      { 
        return o.ToString();
      }

      public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, Type type)
      {
        return 
          (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) ||
          base.CanConvertTo(context, type);
      }

      public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type type)
      {
        if (type == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor)) {
          System.Reflection.ConstructorInfo c = typeof(Unit).GetConstructor(new Type[] { typeof(string) });
          if (c != null) {
            // The descriptor's argument is the Unit's ToString text, which the string constructor
            // parses back.
            return new System.ComponentModel.Design.Serialization.InstanceDescriptor(c, new object[] { value.ToString() });
          }
        }
        return base.ConvertTo(context, culture, value, type);
      }
    }
  }
}
