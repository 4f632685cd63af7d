using UnityEngine;
using System.Collections;

namespace CS2
{
	/// <summary>
	/// The points of a path. Its enumerator runs without end: back and forth in full duplex mode,
	/// else from the last point on to the first.
	/// </summary>
	public class Path : MonoBehaviour
	{
		public Transform[] paths;
		public bool fullDuplexMode = false;

		private int currentIndex = 0;

		public IEnumerator GetPathsEnumerator()
		{
			if ( paths == null || paths.Length < 1 ) {
				yield break;
			}

			int direction = 1;
			currentIndex = 0;
			while ( true ) {
				yield return paths[ currentIndex ];

				if ( paths.Length < 2 ) {
					continue;
				}

				if ( fullDuplexMode ) {
					if ( currentIndex + direction < 0 || currentIndex + direction >= paths.Length ) {
						direction = -direction;
					}
					currentIndex += direction;
				}
				else {
					currentIndex = ( currentIndex + 1 ) % paths.Length;
				}
			}
		}

		/// <summary>
		/// True while the enumerator stands on the last point.
		/// </summary>
		public bool isLastFrame()
		{
			return paths != null && paths.Length > 0 && currentIndex == paths.Length - 1;
		}
	}
}
