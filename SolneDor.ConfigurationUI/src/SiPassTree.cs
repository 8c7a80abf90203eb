/*
 * Root node of a SiPassNode tree mirrored from a SiPass system through a COM client. Connect
 * creates the shared ComClient on first use, connects with trimmed credentials and then builds the
 * tree from the single system object; Disconnect closes the client only while it reports
 * connected; FindNode searches the built tree. Exceptions from the COM calls in Connect and
 * Disconnect are logged and turned into a false result.
 */
namespace SolneDor.ConfigurationUI
{
	using System;
	using System.Collections.Generic;

	using SolneDor.Base;

	using COMClientAPILib;

	internal class SiPassTree : SiPassNode
	{
		private static ILogger Log = LoggerFactory.GetLogger(typeof(SiPassTree));

		public bool Connect(string Username, string password)
		{
			if (DateTime.Now <= DateTime.MinValue) // never
			{
				BuildTestDataTree();
			}
			else
			{

				try
				{
					// The client lives on SiPassNode and is created once, then reused by later
					// connects.
					if (ComClient == null)
					{
						ComClient = new COMClientClass();
					}

					// A null user name or password throws here and, like a failed connect, is
					// logged and returns false.
					ComClient.Connect(Username.Trim(), password.Trim());
				}
				catch (System.Exception e)
				{
					Log.Info("Connect", e.GetType().Name + ": " + e.Message);

					return false;
				}

				// BuildTree's result is not passed on; Connect returns true once the connection
				// succeeded.
				BuildTree();
			}

			return true;
		}

		public bool Disconnect()
		{
			try
			{
				if (SiPassNode.ComClient != null)
				{
					if (SiPassNode.ComClient.State == EClientState.ecsConnected)
					{
						SiPassNode.ComClient.Disconnect();
					}
				}

				return true;
			}
			catch (System.Exception e)
			{
				Log.Info("Disconnect", e.GetType().Name + ": " + e.Message);
				return false;
			}
		}

		public bool BuildTree()
		{
			var data = ComClient.GetByType(EObjType.otSystem, null);

			// Exactly one system object is expected; zero or several leave the tree unbuilt and
			// return false.
			if (data.Length != 1)
				return false;

			var system = data.GetValue(0) as IGenericObj;

			if (system == null)
				return false;

			this.Name = system.Name;
			this.Parent = null;
			this.Level = 0;
			this.ObjectID = system.ID;
			this.ObjType = system.Type;
			this.GenericObject = system;

			return Populate();
		}

		public bool BuildTestDataTree()
		{
			int loop = 1;

			this.Name = "root";
			this.Level = 0;
			this.ObjectID = loop++;
			this.ObjType = EObjType.otAlarmProfAsoc;

			//relative to the root
			PopulateTestData(ref loop);

			return true;
		}

		/// <summary>
		/// Depth-first search with an explicit stack: the root is tested first, and children are
		/// pushed in order, so the last child is visited first; returns null when no node matches.
		/// </summary>
		public SiPassNode FindNode(Predicate<SiPassNode> predicate)
		{
			Stack<SiPassNode> dfStack = new Stack<SiPassNode>();

			dfStack.Push(this);

			while (dfStack.Count != 0)
			{
				SiPassNode node = dfStack.Pop();

				if (predicate.Invoke(node))
				{
					return node;
				}

				foreach (SiPassNode child in node.Children)
				{
					dfStack.Push(child);
				}
			}

			return null;
		}
	}
}
