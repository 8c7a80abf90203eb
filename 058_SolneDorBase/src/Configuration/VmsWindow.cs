using SolneDor.Base;
using System;
using System.Collections.Generic;
using System.Windows;

namespace SolneDor.Base.Configuration
{
	[Serializable]
	public class VmsWindow : WindowBounds
	{
		public bool Visible;
		
		public int Index;
		
		public WindowState WindowState;
		
		public bool FullScreen;

		public bool StayInLiveMode;
		
		public bool LayerCyclingRun;
		
		public int LayerCyclingInterval = -1;

		public List<EntityIdentifier> SurveillenceModeLayers = new List<EntityIdentifier>();
	}
}
