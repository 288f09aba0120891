/*
 * Color set for an analog meter skin, with one PColor per drawn element.
 */
using MelviRix.Platform;

namespace MelviRix.Graph.Monitor
{
	public struct SkAnalogMeter
	{
		public PColor valueFontColor;
		public PColor unitFontColor;
		public PColor roundColor;
		public PColor scaleColor;
		public PColor scaleLightColor;
		public PColor handColor;
		public PColor tripColor;
		public PColor meterBackColor;
	}
}
