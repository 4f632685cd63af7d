using UnityEngine;
using System.IO;
using System.Text;

/// <summary>
/// Shared helpers: save file paths, stable name hashes, angles, colours and box overlap.
/// </summary>
public static class Utility
{
	private const float epsilon = 1.192093E-07f;

	/// <summary>
	/// The file's path in the persistent data folder, which is made when missing.
	/// </summary>
	public static string pathForDocumentsFile( string filename )
	{
		string dir = Application.persistentDataPath;
		if ( !Directory.Exists( dir ) ) {
			Directory.CreateDirectory( dir );
		}
		return Path.Combine( dir, filename );
	}

	/// <summary>
	/// FNV-1a over the UTF-8 bytes, so a name gives the same value in every run and on every
	/// machine (it is stored in save files and compared with table rows); 0 for null or empty.
	/// </summary>
	public static uint generateHash( string name )
	{
		if ( string.IsNullOrEmpty( name ) ) {
			return 0;
		}

		uint hash = 2166136261;
		byte[] bytes = Encoding.UTF8.GetBytes( name );
		for ( int i = 0; i < bytes.Length; i++ ) {
			hash ^= bytes[ i ];
			hash *= 16777619;
		}
		return hash;
	}

	public static bool IsZero( Vector3 v )
	{
		return Mathf.Abs( v.x ) < epsilon && Mathf.Abs( v.y ) < epsilon && Mathf.Abs( v.z ) < epsilon;
	}

	/// <summary>
	/// The angle in [0, 360) by which Quaternion.AngleAxis( angle, Vector3.forward ) turns from
	/// to point along to, in the x-y plane.
	/// </summary>
	public static float GetAngle360( Vector3 from, Vector3 to )
	{
		float cross = from.x * to.y - from.y * to.x;
		float dot = from.x * to.x + from.y * to.y;
		float angle = Mathf.Atan2( cross, dot ) * Mathf.Rad2Deg;
		if ( angle < 0f ) {
			angle += 360f;
		}
		return ( angle >= 360f ) ? 0f : angle;
	}

	/// <summary>
	/// "RRGGBBAA", as rich text's color tag takes it.
	/// </summary>
	public static string ColorToHexStringRGBA( Color color )
	{
		return ToByte( color.r ).ToString( "X2" ) + ToByte( color.g ).ToString( "X2" ) +
			ToByte( color.b ).ToString( "X2" ) + ToByte( color.a ).ToString( "X2" );
	}

	static int ToByte( float v )
	{
		return (int)Mathf.Floor( Mathf.Clamp01( v ) * 255f + 0.5f );
	}

	/// <summary>
	/// Whether two boxes overlap; max and min give the overlapping box.
	/// </summary>
	public static bool AABBvsAABB( Vector3 aMax, Vector3 aMin, Vector3 bMax, Vector3 bMin, out Vector3 max, out Vector3 min )
	{
		max = Vector3.Min( aMax, bMax );
		min = Vector3.Max( aMin, bMin );
		return max.x >= min.x && max.y >= min.y && max.z >= min.z;
	}
}
