// Stand-in for the binding's GLib.AbiStruct and AbiField (see GtkSharp.csproj): the layout of a native struct.
namespace GLib {

	using System.Collections.Generic;

	/// <summary>
	/// A native struct as its fields in order; each field starts at the next multiple of its alignment.
	/// </summary>
	public class AbiStruct {

		public List<AbiField> Fields;

		public AbiStruct (List<AbiField> fields)
		{
			Fields = fields;
		}

		/// <summary>
		/// The size in bytes, padded to the largest field alignment, as sizeof gives it.
		/// </summary>
		public uint Size {
			get {
				uint size = 0, align = 1;
				foreach (AbiField f in Fields) {
					size = (size + f.Align - 1) / f.Align * f.Align + f.Size;
					if (f.Align > align)
						align = f.Align;
				}
				return (size + align - 1) / align * align;
			}
		}
	}

	public class AbiField {

		public readonly string Name;
		public readonly uint Size;
		public readonly uint Align;

		public AbiField (string name, uint size, uint align)
		{
			Name = name;
			Size = size;
			Align = align;
		}
	}

	/// <summary>
	/// Holds the helpers the generated classes import with "using static" to reach class structs.
	/// </summary>
	public static class AbiStructExtension {
	}
}
