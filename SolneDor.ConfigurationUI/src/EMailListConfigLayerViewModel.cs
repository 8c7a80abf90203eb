/*
 * Edits an e-mail list entity and keeps its stored user e-mail lists and alarm e-mail entities in
 * step with what the user edited. Init first loads the existing user lists and alarm e-mails from
 * the installation's entity agent into fields, and then calls base.Init. LoadHeavyweightEntity
 * copies the alarm recipients into the entity's alert addresses. CreateConfigPages builds a
 * general page plus one address-list page per list wrapper, tracked in _listConfigPages.
 * SaveConfiguration runs on the dispatcher thread, saves the base entity, then adds, updates and
 * deletes user lists and alarm e-mails by comparing the edited state with a fresh read of what is
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Controls;
using SolneDor.TextResources;
using System.Collections;
using System.Windows.Controls;

namespace SolneDor.ConfigurationUI
{
	public class EMailListConfigLayerViewModel : ConfigLayerViewModel
	{
		#region Configuration

		/// <summary>
		/// Direct cast, so an Entity of any other type throws InvalidCastException here.
		/// </summary>
		private EMailList EMailList
		{
			get { return (EMailList)Entity; }
		}

		private EMailListGeneralConfigPageViewModel _generalConfigPage;
		/// <summary>
		/// Starts empty so CreateConfigPages and LoadHeavyweightEntity see an empty list rather
		/// than null if Init has not filled it.
		/// </summary>
		private List<UserEMailList> _userEMailLists = new List<UserEMailList>();
		private List<Email> _alarmEMails = new List<Email>();
		/// <summary>
		/// One page per wrapper; the keys double as the set of list names that CheckName tests
		/// against.
		/// </summary>
		private readonly Dictionary<EMailListWrapper, EMailListAddressListConfigPageViewModel> _listConfigPages = new Dictionary<EMailListWrapper, EMailListAddressListConfigPageViewModel>();

		public EMailListConfigLayerViewModel()
		{
			IsVerticalScrollableDisabledForLayer = true;
			IsResizeable = ScrollBarVisibility.Disabled;
		}

		protected override void CreateConfigPages()
		{
			ConfigModeType = Resource1.ConfigLayersView_ConfigModeNameSystem;

			_generalConfigPage = new EMailListGeneralConfigPageViewModel();
			AddConfigPage( _generalConfigPage );

			// Convert takes the stored user lists, the name check and two callbacks: renaming a
			// list retitles its page, and any other change marks the layer modified.
			foreach( EMailListWrapper list in EMailListWrapper.Convert( EMailList, _userEMailLists, CheckName, list =>
			{
				RenameListConfigPage( list );
			}, () =>
			{
				IsModified = true;
			} ) )
			{
				AddListConfigPage( list );
				if( !list.Type.Equals(EMailListType.User) ) continue;
				// Modified tracking is switched off only while the user list is added to the
				// general page, so filling the page does not count as an edit.
				_generalConfigPage.SetIgnoreModified( true );
				_generalConfigPage.Entries.Add( list );
				_generalConfigPage.SetIgnoreModified(false);
			}

			IsVerticalScrollableDisabledForLayer = true;
			IsResizeable = ScrollBarVisibility.Disabled;
		}

		public override Base.Error Init( LightweightEntity entity )
		{
			// Any failed load returns at once, leaving the fields unchanged and skipping
			// base.Init.
			var existingUserEmails = GetExistingUserEmails( entity );
			if( existingUserEmails.Item1 != Base.Error.OK )
			{
				return existingUserEmails.Item1;
			}
			_userEMailLists = existingUserEmails.Item2;

			var existingAlarmEmails = GetExistingAlarmEMails( entity );
			if( existingAlarmEmails.Item1 != Base.Error.OK )
			{
				return existingAlarmEmails.Item1;
			}
			_alarmEMails = existingAlarmEmails.Item2;

			return base.Init( entity );
		}

		private bool CheckName(string name)
		{
			// String.Equals is ordinal and case-sensitive, so with a list named "Ops" the name
			// "ops" still passes.
			return !_listConfigPages.Keys.ToList().Exists( e => e.Name.Equals( name ) );
		}

		public void AddListConfigPage( EMailListWrapper list )
		{
			EMailListAddressListConfigPageViewModel page;
			// Adding a wrapper that already has a page does nothing, so no page is duplicated.
			if( !_listConfigPages.TryGetValue( list, out page ) )
			{
				page = new EMailListAddressListConfigPageViewModel( list );

				AddConfigPage( page );
				_listConfigPages.Add( list, page );
			}
		}

		public void RemoveListConfigPage( EMailListWrapper list )
		{
			EMailListAddressListConfigPageViewModel page;
			if( _listConfigPages.TryGetValue( list, out page ) )
			{
				RemoveConfigPage( page );
				_listConfigPages.Remove( list );
			}
		}

		public void RenameListConfigPage( EMailListWrapper list )
		{
			EMailListAddressListConfigPageViewModel page;
			if( _listConfigPages.TryGetValue( list, out page ) )
			{
				// Both the page title in the layer and the page's own caption follow the new list
				// name.
				SetConfigPageTitle( page, list.Name );
				page.PageCaption = list.Name;
			}
		}

		protected override Tuple<RightType, RightType, RightType> GetRightTypes()
		{
			return new Tuple<RightType, RightType, RightType>( (RightType)340, (RightType)341, (RightType)342 );
		}

		private Tuple<Base.Error, List<UserEMailList>> GetExistingUserEmails(LightweightEntity entity)
		{
			// On failure the error is paired with an empty list, so callers must check Item1
			// before using Item2.
			var getUserEmailListsRes = InstallationManager.GetInstance().GetInstallation( entity.InstallationID ).EntityAgent.GetHeavyweightEntitiesByType<UserEMailList>( (EntityType)763 );
			if( getUserEmailListsRes.Result != Base.Error.OK )
			{
				return new Tuple<Base.Error, List<UserEMailList>>( getUserEmailListsRes.Result, new List<UserEMailList>() );
			}
			return new Tuple<Base.Error, List<UserEMailList>>( Base.Error.OK, getUserEmailListsRes.ReturnValue );
		}

		private Tuple<Base.Error, List<Email>> GetExistingAlarmEMails(LightweightEntity entity)
		{
			var getAlarmEmailsRes = InstallationManager.GetInstance().GetInstallation( entity.InstallationID ).EntityAgent.GetHeavyweightEntitiesByType<Email>( (EntityType)9941 );
			if( getAlarmEmailsRes.Result != Base.Error.OK )
			{
				return new Tuple<Base.Error, List<Email>>( getAlarmEmailsRes.Result, new List<Email>() );
			}
			return new Tuple<Base.Error, List<Email>>( Base.Error.OK, getAlarmEmailsRes.ReturnValue );
		}

		protected override Base.MethodResult<HeavyweightEntity> LoadHeavyweightEntity()
		{
			var res = base.LoadHeavyweightEntity();
			if(res.Result == Base.Error.OK)
			{
				( (EMailList)res.ReturnValue ).AlertAddresses.Clear();
				foreach(Email email in _alarmEMails )
				{
					((EMailList)res.ReturnValue).AlertAddresses.Add( email.Recipients );
				}
			}

			return res;
		}

		protected override Base.Error SaveConfiguration()
		{

			// When called from another thread, the method runs itself again on the dispatcher and
			// returns that result.
			if( Dispatcher != null && !Dispatcher.CheckAccess() )
			{
				return Dispatcher.Invoke( SaveConfiguration );
			}
			// Item1 is the edited EMailList, which carries the alert addresses, and Item2 holds
			// the edited user lists.
			var convertedEMailLists = EMailListWrapper.Convert( _listConfigPages.Keys.ToList(), false );
			var error = base.SaveConfiguration();
			if( error != Base.Error.OK ) return error;

			// The stored lists are read again after the base save, so the deletions are worked out
			// against the current stored state.
			var existingUserEmails = GetExistingUserEmails( LightweightEntity );
			if( existingUserEmails.Item1 != Base.Error.OK )
			{
				return existingUserEmails.Item1;
			}


			// User lists are saved before alarm e-mails, and the first error stops the save
			// without undoing earlier writes.
			error = ProcessUserEmails( convertedEMailLists.Item2, existingUserEmails.Item2 );
			if( error != Base.Error.OK )
			{
				return error;
			}


			var existingAlarmEmails = GetExistingAlarmEMails( LightweightEntity );
			if( existingAlarmEmails.Item1 != Base.Error.OK )
			{
				return existingAlarmEmails.Item1;
			}
			error = ProcessAlarmEmails( convertedEMailLists.Item1, existingAlarmEmails.Item2 );

			return error;
		}

		private Base.Error ProcessAlarmEmails(EMailList eMailList, List<Email> existingAlarmEmails)
		{
			List<string> alarmemails = eMailList.AlertAddresses.Cast<string>().ToList();
			// Addresses are compared by recipient string. With stored {a, b} and edited {b, c}, c
			// is added as a new Email with ID -1, a is deleted and b is left alone.
			List<HeavyweightEntity> alarmEmailsToAdd = alarmemails.FindAll( e => !existingAlarmEmails.Exists( a => a.Recipients.Equals( e ) ) ).ConvertAll<HeavyweightEntity>( e => new Email( -1, e ) );
			List<Email> alarmEmailsToDelete = existingAlarmEmails.FindAll(a => ! alarmemails.Exists( e => e.Equals( a.Recipients ) ) );

			Base.Error error = AddEmails( alarmEmailsToAdd  );
			if(error != Base.Error.OK )
			{
				return error;
			}
			error = DeleteEmails( alarmEmailsToDelete );
			return error;
		}

		private Base.Error ProcessUserEmails(List<UserEMailList> eMailLists, List<UserEMailList> existingUserEMailLists)
		{
			// Stored lists whose ID is absent from the edited set are deleted. Every edited list
			// goes to AddEmails, which inserts it or updates it.
			var userEmailsToDelete = existingUserEMailLists.FindAll( eD => !eMailLists.Exists( e => e.ID == eD.ID ) );

			Base.Error error = AddEmails( eMailLists );
			if( error != Base.Error.OK )
			{
				return error;
			}

			error = DeleteEmails( userEmailsToDelete );
			return error;
		}

		private Base.Error AddEmails(IEnumerable<HeavyweightEntity> eMails)
		{
			foreach( var eMail in eMails )
			{
				// ID -1 marks an entity that was never saved: it gets the next ID and is added
				// under this layer's entity, and any other ID is updated in place.
				if( eMail.ID == -1 )
				{
					eMail.ID = EntityAgent.NextId;
					Base.Error error = EntityAgent.AddEntity( eMail, -1, -1, Entity.ID, -1 );
					if( error != Base.Error.OK )
					{
						return error;
					}
				}
				else
				{
					Base.Error error = EntityAgent.SetEntity( eMail );
					if( error != Base.Error.OK )
					{
						return error;
					}
				}
			}

			return Base.Error.OK;
		}

		private Base.Error DeleteEmails( IEnumerable<HeavyweightEntity> entities)
		{
			// Deletion stops at the first failure, so any entities after it are not deleted.
			foreach( var entity in entities )
			{
				var res = EntityAgent.DeleteEntity( entity.ID );
				if( res != Base.Error.OK )
				{
					return res;
				}
			}
			return Base.Error.OK;
		}
		#endregion
	}
}
