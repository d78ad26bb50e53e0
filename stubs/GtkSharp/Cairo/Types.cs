// Stand-in for Mono.Cairo's value types and enums that the parts call; enum values are libcairo's own.
namespace Cairo {
	public struct Color {
		public Color (double r, double g, double b) : this (r, g, b, 1)
		{
		}

		public Color (double r, double g, double b, double a)
		{
			R = r;
			G = g;
			B = b;
			A = a;
		}

		public double R { get; set; }
		public double G { get; set; }
		public double B { get; set; }
		public double A { get; set; }
	}

	public struct Rectangle {
		public Rectangle (double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double X { get; }
		public double Y { get; }
		public double Width { get; }
		public double Height { get; }
	}

	public struct Point {
		public Point (int x, int y)
		{
			X = x;
			Y = y;
		}

		public int X { get; }
		public int Y { get; }
	}

	public enum Format {
		Argb32 = 0,
		ARGB32 = Argb32,
	}

	/// <summary>
	/// Only Source is defined here, while Mono.Cairo's Operator names all of libcairo's operators.
	/// </summary>
	public enum Operator {
		Source = 1,
	}

	public enum FontSlant {
		Normal = 0,
	}

	public enum FontWeight {
		Normal = 0,
	}
}
