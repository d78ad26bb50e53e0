using Warehouse.Data;

namespace Warehouse.Business.Reporting
{
	public abstract partial class FilterBase
	{
		/// <summary>The logic, under the name the gym's reports set it by.</summary>
		public DataFilterLogic FilterLogic { get => Logic; set => Logic = value; }

		/// <summary>The value typed, the filter's first value.</summary>
		public string Text
		{
			get => Values.Length > 0 ? Values [0]?.ToString () : string.Empty;
			set => Values = string.IsNullOrEmpty (value) ? new object [0] : new object [] { value };
		}

		/// <summary>Lets every row pass again.</summary>
		public virtual void Clear ()
		{
			Logic = DataFilterLogic.None;
			Values = new object [0];
		}
	}
}
