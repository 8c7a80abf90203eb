/*
 * Holds nine values of one type, one for each pairing of a state (normal, selected, alarm) with a
 * size (default, medium, large). The constructor sets all nine together, and each can later be
 * replaced on its own.
 */
using System.Windows;

namespace SolneDor.BusinessLogic.Camera
{
	public class CamSettingsClassification<T>
	{
		public T Normal { get; set; }
		public T NormalMedium { get; set; }
		public T NormalLarge { get; set; }
		public T Selected { get; set; }
		public T SelectedMedium { get; set; }
		public T SelectedLarge { get; set; }
		public T Alarm { get; set; }
		public T AlarmMedium { get; set; }
		public T AlarmLarge { get; set; }

		public CamSettingsClassification(T normal, T normalMedium, T normalLarge, T selected, T selectedMedium, T selectedLarge,
										 T alarm , T alarmMedium, T alarmLarge)
		{
			Normal = normal;
			NormalMedium = normalMedium;
			NormalLarge = normalLarge;
			Selected = selected;
			SelectedMedium = selectedMedium;
			SelectedLarge = selectedLarge;
			Alarm = alarm;
			AlarmMedium = alarmMedium;
			AlarmLarge = alarmLarge;
		}
	}
}
