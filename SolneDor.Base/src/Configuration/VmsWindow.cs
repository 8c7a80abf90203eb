using SolneDor.Base;
using System;
using System.Collections.Generic;

namespace SolneDor.Base.Configuration
{
	[Serializable]
	public class VmsWindow : WindowBounds
	{
		public bool Visible;
		
		public int Index;
		
		/// <summary>A System.Windows.WindowState as its number, so that the configuration also loads where WPF is missing.</summary>
		public int WindowState;
		
		public bool FullScreen;

		public bool StayInLiveMode;
		
		public bool LayerCyclingRun;
		
		public int LayerCyclingInterval = -1;

		public List<EntityIdentifier> SurveillenceModeLayers = new List<EntityIdentifier>();
	}
}
