using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
	/// <summary>
	/// Manages instances audio objects.
	/// </summary>
	public class NAudioInstanceManager : INAudioInstanceManager
	{
		/// <summary>
		/// Gets the create instance.
		/// </summary>
		/// <value>The create instance.</value>
		public INAudio CreateInstance => new NAudio();

		/// <summary>
		/// Gets the create null instance.
		/// </summary>
		/// <value>The create null instance.</value>
		public INAudio CreateNullInstance => new NullNAudio();
	}
}
