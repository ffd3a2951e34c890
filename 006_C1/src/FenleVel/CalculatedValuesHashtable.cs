using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace C1.FenleVel
{
#if AVNAMESPACE
	[EditorBrowsable(EditorBrowsableState.Never)]
#else
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
#endif
	public class CalculatedValuesHashtable : PropsHashtable<object>
	{
		#region State
		private BitVector128 _dataDependentFlags;
		#endregion

		public void ClearDataIndependentValues()
		{
			for (int i = this.Count - 1; i >= 0; i--)
			{
				if (!IsDataDependent(this.Keys[i]))
					DeletePropValue(Keys[i]);
			}
		}

		public override void DeletePropValue(int propKey)
		{
			base.DeletePropValue(propKey);
			_dataDependentFlags.SetBit(propKey, false);
		}

		public void SetPropValue(int propKey, object value, bool dataDependent)
		{
			_dataDependentFlags.SetBit(propKey, dataDependent);
			SetPropValue(propKey, value);
		}

		public bool IsDataDependent(int propKey)
		{
			return _dataDependentFlags.IsBitSet(propKey);
		}

		#region Internal API
		internal Decimal GetDataDependentFlags()
		{
			return _dataDependentFlags.GetValue();
		}

		internal void SetDataDependentFlags(decimal value)
		{
			_dataDependentFlags.SetValue(value);
		}
		#endregion
	}
}
