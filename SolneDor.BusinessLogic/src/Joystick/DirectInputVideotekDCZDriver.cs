namespace SolneDor.BusinessLogic.Joystick
{
	using SlimDX.DirectInput;

	/// <summary>
	/// Class to handle Videotek DCZ devices.
	/// </summary>
	internal class DirectInputVideotekDCZDriver : DirectInputJoystickDriver
	{
		/// <summary>
		/// Product Id of the Videotek DCZ
		/// </summary>
		internal static string ProductIdVideotekDCZ = "0102204f-0000-0000-0000-504944564944";

		/// <summary>
		/// The rotationX state
		/// </summary>
		private int _xrotationState;

		/// <summary>
		/// Gets the z is axis factor
		/// </summary>
		protected override float ZAxisFactor
		{
			get { return -1.0f; }
		}

		/// <summary>
		/// Handles the data from DirectInput.
		/// </summary>
		/// <param name="jss">Register of the DirectInput device.</param>
		protected override void HandleData(JoystickState jss)
		{
			// Rotation is negated so the shuttle's direction matches the sign of the output.
			int xrot = -1 * jss.RotationX;

			// A shuttle event is raised only when the rotation changes, not on every data arrival.
			if (xrot != this._xrotationState)
			{
				int v = 0;
				// Rotation is bucketed into stepped speeds that are symmetric in magnitude. For
				// example, -4500 gives -2000 and 6500 gives 10000. The dead zone from -100 up to
				// but not including 100 gives 0.
				if (xrot < -9000)
				{
					v = -50000;
				}
				else if (xrot < -8000)
				{
					v = -20000;
				}
				else if (xrot < -7000)
				{
					v = -10000;
				}
				else if (xrot < -6000)
				{
					v = -5000;
				}
				else if (xrot < -5000)
				{
					v = -5000;
				}
				else if (xrot < -4000)
				{
					v = -2000;
				}
				else if (xrot < -3000)
				{
					v = -1500;
				}
				else if (xrot < -2000)
				{
					v = -1000;
				}
				else if (xrot < -100)
				{
					v = -500;
				}
				else if (xrot < 100)
				{
					v = 0;
				}
				else if (xrot < 2000)
				{
					v = 500;
				}
				else if (xrot < 3000)
				{
					v = 1000;
				}
				else if (xrot < 4000)
				{
					v = 1500;
				}
				else if (xrot < 5000)
				{
					v = 2000;
				}
				else if (xrot < 6000)
				{
					v = 5000;
				}
				else if (xrot < 7000)
				{
					v = 10000;
				}
				else if (xrot < 8000)
				{
					v = 10000;
				}
				else if (xrot < 9000)
				{
					v = 20000;
				}
				else
				{
					v = 50000;
				}

				this.FireShuttleMove(v);
				// The negated raw value is stored, not the bucket, so moves within the same bucket
				// still fire again with the same value.
				this._xrotationState = xrot;
			}

			base.HandleData(jss);
		}
	}
}
