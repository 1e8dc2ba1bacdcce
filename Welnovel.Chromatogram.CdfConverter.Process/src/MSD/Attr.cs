/*
 * Holds one named attribute: its numeric type code, its declared length, the variable it belongs
 * to (VarId, -1 meaning global) and its value, kept both as the caller's array in Value and as a
 * separate copy in ArrayValue.
 */
using System;

namespace Welnovel.Chromatogram.CdfConverter.Process.MSD
{
	[Serializable]
	public class Attr
		{
			internal Attr(string name, int type, int length, int varid)
			{
				Name = name;
				Type = type;
				Length = length;
				VarId = varid;
			}

			/// <summary>
			/// This constructor does not set VarId, so it stays 0 and the attribute is not global
			/// unless IsGlobal is later set to true.
			/// </summary>
			internal Attr(string name, int length, Array arVal, int type = 2)
			{
				Name = name;
				Type = type;
				Length = length;
				Value = arVal;
				if (arVal == null) return;

				ArrayValue = Array.CreateInstance(arVal.GetType().GetElementType(), arVal.Length);
				Array.Copy(arVal, ArrayValue, arVal.Length);
			}
			
			public string Name;
			public int Type;
			public int Length;
			public int VarId;
			public object Value;
			public Array ArrayValue;


			public bool IsGlobal
			{
				get { return VarId == -1; }
				// Assigning false does nothing, and VarId keeps whatever value it had.
				set { if(value) VarId=-1; }
			}

			public void SetValue(Array arVal)
			{
				Value = arVal;
				// A null array sets Value to null but leaves any earlier ArrayValue in place.
				if (arVal == null) return;
				
				ArrayValue = Array.CreateInstance(arVal.GetType().GetElementType(), arVal.Length);
				Array.Copy(arVal, ArrayValue, arVal.Length);
			}

		}
}
