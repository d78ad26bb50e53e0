using System;

namespace Warehouse.Business.Biometrics
{
	/// <summary>A person's reading at a reader, as <see cref="BiometricRouter.Recorded"/> reports it.</summary>
	public partial class BiometricMovement : EventArgs
	{
		public BiometricDevice Device { get; set; }

		public BiometricPersonKind PersonKind { get; set; }

		public long PersonId { get; set; }

		public bool IsExit { get; set; }

		public DateTime Moment { get; set; }
	}
}
