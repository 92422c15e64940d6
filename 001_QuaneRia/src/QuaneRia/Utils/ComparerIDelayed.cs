using System;
using System.Collections;

using QuaneRia.Utils;

namespace QuaneRia.Utils
{
	/// <summary> A Comparer to compare IDelayed objects.
	/// </summary> 
	internal class ComparerIDelayed : IComparer
	{
		/// <summary>
		/// Orders by remaining Delay, shortest first; both arguments must be IDelayed or the cast
		/// throws.
		/// </summary>
		int IComparer.Compare(object o1, object o2)
		{
			return ((IDelayed)o1).Delay.CompareTo(((IDelayed)o2).Delay);
		}
	}
}
