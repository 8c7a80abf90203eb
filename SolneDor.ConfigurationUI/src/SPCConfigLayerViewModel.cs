/*
 * Configures a device through four pages (general, areas, rules, outputs) under the other-hardware
 * configuration mode. After the base save, SaveConfiguration writes the edited area triggers and
 * stores every rule trigger. Each rule trigger that has no children gets four default action
 * children. Event triggers that were dropped from the rules page are deleted, and the high and low
 * digital outputs are then written back. Every write stops at its first error and does not undo
 * earlier writes.
 */
using System;
using System.Collections.Generic;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	public class SPCConfigLayerViewModel : ConfigLayerViewModel
	{
		#region Configuration

		private SPCGeneralConfigPageViewModel _generalConfigPage;
		private SPCAreasConfigPageViewModel _areasConfigPage;
		private SPCRulesConfigPageViewModel _rulesConfigPage;
		private SPCOutputsConfigPageViewModel _outputsConfigPage;

		public SPCConfigLayerViewModel()
		{
			IsVerticalScrollableDisabledForLayer = true;
			IsResizeable = ScrollBarVisibility.Disabled;
		}

		protected override void CreateConfigPages()
		{
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameOtherHardware;

			_generalConfigPage = new SPCGeneralConfigPageViewModel();
			AddConfigPage(_generalConfigPage);

			_areasConfigPage = new SPCAreasConfigPageViewModel();
			AddConfigPage(_areasConfigPage);

			_rulesConfigPage = new SPCRulesConfigPageViewModel();
			AddConfigPage(_rulesConfigPage);

			_outputsConfigPage = new SPCOutputsConfigPageViewModel();
			AddConfigPage(_outputsConfigPage);

			IsVerticalScrollableDisabledForLayer = true;
			IsResizeable = ScrollBarVisibility.Disabled;
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			// Unlike the backup, e-mail list and SNMP layers, this layer returns its own
			// right-type triple.
			return new Tuple<RightType, RightType, RightType>( (RightType)160, (RightType)161, (RightType)162 );
		}

		protected override Base.Error SaveConfiguration()
		{
			// Saving always happens on the dispatcher thread: a call from another thread
			// re-invokes itself there and returns that result.
			if( Dispatcher != null && !Dispatcher.CheckAccess() )
			{
				return Dispatcher.Invoke( SaveConfiguration );
			}

			var error = base.SaveConfiguration();
			if( error != Base.Error.OK ) return error;
			// Direct cast; new rule triggers are added as children of this device object, and
			// removed triggers are taken out of its children.
			var d = ( ( SPCDevice )HeavyweightEntityProperty );

			// The page's Triggers are copied into a new list before conversion, and each resulting
			// area is updated with SetEntity.
			foreach( var area in AreaTriggerWrapper.Convert( new List<AreaTriggerWrapper>( _areasConfigPage.Triggers ), true ) )
			{
				error = EntityAgent.SetEntity( area );
				if( error != Base.Error.OK )
				{
					return error;
				}
			}

			var rules = new List<RuleTriggerWrapper>( _rulesConfigPage.Triggers );
			var rts = RuleTriggerWrapper.Convert( rules, true );


			foreach( SPCEventTrigger rt in rts )
			{
				// Only IDs of -1 get a fresh ID, yet every rule trigger goes through AddEntity
				// with MediaID forced to 13000, whether or not it is new.
				if( rt.ID == -1 ) rt.ID = EntityAgent.NextId;
				rt.MediaID = 13000;
				error = EntityAgent.AddEntity( rt, Entity.ID, -1, Entity.ID, -1 );
				if( error != Base.Error.OK )
				{
					return error;
				}
				d.AddChild( rt );

				// Only triggers without children get the four actions, so triggers saved before
				// keep their existing actions. They are added in order: inhibit, de-inhibit,
				// isolate, de-isolate, each with a fresh ID.
				if( rt.ChildCount == 0 )
				{
					ActionEntity ac = new ActionEntity( EntityAgent.NextId, "ActionSPCZoneInhibit", (EntityType)9986, 3003 );
					error = EntityAgent.AddEntity( ac, rt.ID, -1, rt.ID, -1 );
					if( error != Base.Error.OK )
					{
						return error;
					}
					rt.AddChild( ac );
					ac = new ActionEntity( EntityAgent.NextId, "ActionSPCZoneDeInhibit", (EntityType)9987, 3003 );
					error = EntityAgent.AddEntity( ac, rt.ID, -1, rt.ID, -1 );
					if( error != Base.Error.OK )
					{
						return error;
					}
					rt.AddChild( ac );
					ac = new ActionEntity( EntityAgent.NextId, "ActionSPCZoneIsolate", (EntityType)9988, 3003 );
					error = EntityAgent.AddEntity( ac, rt.ID, -1, rt.ID, -1 );
					if( error != Base.Error.OK )
					{
						return error;
					}
					rt.AddChild( ac );
					ac = new ActionEntity( EntityAgent.NextId, "ActionSPCZoneDeIsolate", (EntityType)9989, 3003 );
					error = EntityAgent.AddEntity( ac, rt.ID, -1, rt.ID, -1 );
					if( error != Base.Error.OK )
					{
						return error;
					}
					rt.AddChild( ac );
				}
			}

			// A second conversion gives the IDs still present; any SPCEventTrigger child of Entity
			// whose ID is missing is deleted.
			rts = RuleTriggerWrapper.Convert( rules, false );
			foreach( var rt in Entity.Children.FindAll( e => ( e is SPCEventTrigger ) && !rts.Exists( i => i.ID == e.ID ) ) )
			{
				error = EntityAgent.DeleteEntity( rt.ID );
				// The trigger leaves d.Children before the delete result is checked, so it is gone
				// from memory even when the delete fails.
				d.Children.Remove( rt );
				if( error != Base.Error.OK )
				{
					return error;
				}
			}

			// Item1 holds the high outputs and Item2 the low outputs, and each one is written with
			// SetEntity.
			var tupleOutputs = SPCOutputWrapper.Convert( new List<SPCOutputWrapper>( _outputsConfigPage.Outputs ), true );

			foreach( DigitalOutputHigh dig in tupleOutputs.Item1 )
			{
				error = EntityAgent.SetEntity( dig );
				if( error != Base.Error.OK )
				{
					return error;
				}
			}

			foreach( DigitalOutputLow dig in tupleOutputs.Item2 )
			{
				error = EntityAgent.SetEntity( dig );
				if( error != Base.Error.OK )
				{
					return error;
				}
			}

			// Every failure returns early, so reaching this line means all writes returned OK.
			return error;
		}

		#endregion
	}
}
