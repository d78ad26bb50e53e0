using System;
using System.Threading.Tasks;

namespace Warehouse.Presentation
{
	/// <summary>Runs work on the thread of the user interface from any thread, and awaits its result.</summary>
	public static class UiThread
	{
		public static Task<T> Run<T> (Func<T> func)
		{
			TaskCompletionSource<T> result = new TaskCompletionSource<T> (TaskCreationOptions.RunContinuationsAsynchronously);
			PresentationDomain.Invoke (() => {
				try {
					result.SetResult (func ());
				} catch (Exception ex) {
					result.SetException (ex);
				}
			});
			return result.Task;
		}
	}
}
