/*
 * Declares static movie-playback calls that have no managed bodies; InternalCall binds each one to
 * native engine code, so argument checking and failure handling happen there rather than here.
 */
namespace UnityEngine
{
	public class WiiMoviePlayer
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		public static extern void Prepare(string strFileName, bool loop, int audioTrack);

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		public static extern void Play(int x, int y, int width, int height);
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		public static extern void Stop();
		
		/// <summary>
		/// The only method here that reports state back to managed code, so callers must poll it to
		/// learn whether playback is still running.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		public static extern bool IsPlaying();
	}
}
