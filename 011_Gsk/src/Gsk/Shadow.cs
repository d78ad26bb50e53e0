/*
 * Mirrors the native shadow record field by field, so arrays and pointers can be marshaled
 * straight to and from native memory. It compares by value across color, offset and blur radius.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Gsk {
	/// <summary>
	/// Sequential layout keeps the fields in the native order: color, then dx, dy and radius.
	/// </summary>
	[ExcludeFromCodeCoverage]
	[StructLayout(LayoutKind.Sequential)]
	public struct Shadow : IEquatable<Shadow> {
		public Gdk.RGBA Color;

		public float Dx;

		public float Dy;

		public float Radius;

		public static Shadow Zero = new Shadow ();

		/// <summary>
		/// A null pointer yields Zero, whose fields all hold their defaults. Any other pointer is
		/// copied into a new value.
		/// </summary>
		public static Shadow New (IntPtr raw) 
		{
			if (raw == IntPtr.Zero)
				return Shadow.Zero;

			return (Shadow) Marshal.PtrToStructure (raw, typeof (Shadow));
		}

		#region Equals / GetHashCode / FromNative / ToNative
		public bool Equals(Shadow other)
		{
			// Uses float.Equals, so two NaN fields count as equal here even though == would say
			// they differ.
			return Color.Equals(other.Color) && Dx.Equals(other.Dx) && Dy.Equals(other.Dy) && Radius.Equals(other.Radius);
		}

		public override bool Equals(object other)
		{
			return other is Shadow && Equals((Shadow) other);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Starts from the type name, then folds in each field with multiply-by-397 and
				// xor; unchecked lets the int wrap on overflow.
				var hashCode = GetType().FullName.GetHashCode();
				hashCode = (hashCode * 397) ^ Color.GetHashCode();
				hashCode = (hashCode * 397) ^ Dx.GetHashCode();
				hashCode = (hashCode * 397) ^ Dy.GetHashCode();
				hashCode = (hashCode * 397) ^ Radius.GetHashCode();
				return hashCode;
			}
		}
		#endregion

		#region Properties
		static GLib.GType GType { 
			get {
				return GLib.GType.Pointer;
			}
		}
		#endregion
	}
}
