/*
 * Tracks which installations are connected, merges the bandwidth optimizations each of them
 * defines, and keeps one of them as the current selection. Connection events and heavyweight
 * events from the installation manager all lead to one refresh, which rebuilds the list, restores
 * the saved selection from configuration and raises both change events. The selection is saved by
 * ID in per-installation settings when at most one installation is connected, and by name,
 * resolution, frame rate and quality in global settings when several are. If any connected
 * installation has the feature disabled by license, the list is cleared and the selection set to
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.BusinessLogic;

public class BandwidthOptimizationManagerImpl : IBandwidthOptimizationManager
{
	/// <summary>
	/// Current selection; null means optimization is off, which
	/// IsArchiveBandwidthOptimizationEnabled reports as false.
	/// </summary>
	private VideoClassificationBandwidthOptimization? _currentVideoClassificationBandwidthOptimization;

	/// <summary>
	/// Decides both which optimizations from different installations count as duplicates in the
	/// merge and whether a new selection differs from the current one.
	/// </summary>
	private ArchiveBandwidthOptimizationsComparer _comparer = new ArchiveBandwidthOptimizationsComparer();

	private static readonly ILogger Log = LoggerFactory.GetLogger(typeof(BandwidthOptimizationManagerImpl));

	/// <summary>
	/// Merged optimizations of the connected installations, cleared and rebuilt on each refresh.
	/// </summary>
	private List<VideoClassificationBandwidthOptimization> _allArchiveBandwidthOptimizations = new List<VideoClassificationBandwidthOptimization>();

	/// <summary>
	/// Starts empty, so before the first Connected event the license check passes trivially,
	/// nothing is fetched, and the single-installation load finds no installation and yields null.
	/// </summary>
	private List<Guid> _connectedInstallationIds = new List<Guid>();

	public event Action? AllArchiveBandwidthOptimizationsChanged;

	public event Action<VideoClassificationBandwidthOptimization>? CurrentArchiveBandwidthOptimizationChanged;

	public BandwidthOptimizationManagerImpl()
	{
		// Runs a first refresh and subscribes to the installation manager; because
		// GetInstallationManager is virtual, a subclass override is already used here, before the
		// subclass constructor body has run.
		Init();
	}

	protected void Init()
	{
		AddArchiveBandwidthOptimizations();
		InstallationManager instance = GetInstallationManager();
		// Removing both handlers before adding them keeps them from being attached twice when Init
		// runs again on the same instance.
		instance.ConnectionStateChanged -= InstallationManagerOnConnectionStateChanged;
		instance.HeavyweightEventReceived -= InstallationManagerOnHeavyweightEventReceived;
		instance.ConnectionStateChanged += InstallationManagerOnConnectionStateChanged;
		instance.HeavyweightEventReceived += InstallationManagerOnHeavyweightEventReceived;
	}

	/// <summary>
	/// A change to the video classifications entity or a license change rebuilds the list and
	/// selection; other event types are ignored.
	/// </summary>
	protected void InstallationManagerOnHeavyweightEventReceived(HeavyweightEvent heavyweightEvent)
	{
		if (heavyweightEvent.Type == EventType.HWEntityChanged && heavyweightEvent.SourceID == (long)EntityID.VideoClassifications)
		{
			AddArchiveBandwidthOptimizations();
		}
		if (heavyweightEvent.Type == EventType.LicenseChanged)
		{
			AddArchiveBandwidthOptimizations();
		}
	}

	/// <summary>
	/// Connection states other than Connected and Disconnected leave the connected set and the list
	/// unchanged.
	/// </summary>
	protected void InstallationManagerOnConnectionStateChanged(Guid guid, ConnectionState connectionState)
	{
		if (connectionState == ConnectionState.Connected)
		{
			// On connect every known installation is counted as connected; on disconnect the dropped
			// one is removed from the list.
			_connectedInstallationIds = GetAllInstallationIds().ToList();
			AddArchiveBandwidthOptimizations();
		}
		else if (connectionState == ConnectionState.Disconnected)
		{
			// Removing an ID that is not in the list changes nothing, but the refresh still runs.
			_connectedInstallationIds.Remove(guid);
			AddArchiveBandwidthOptimizations();
		}
	}

	private IEnumerable<Guid> GetAllInstallationIds()
	{
		// Guid.Empty is passed as the excluded ID, so only an empty-GUID entry, if the manager
		// reports one, is dropped.
		return GetAllInstallationIdsExcept(Guid.Empty);
	}

	private IEnumerable<Guid> GetAllInstallationIdsExcept(Guid installationId)
	{
		InstallationManager instance = GetInstallationManager();
		List<Guid> installationIDs = instance.GetInstallationIDs();
		// Removes only the first matching entry.
		installationIDs.Remove(installationId);
		return installationIDs;
	}

	/// <summary>
	/// Central refresh that every handler ends in. Steps run in this order: license check,
	/// per-installation fetch and merge, load of the saved selection, list-changed event, then
	/// selection update.
	/// </summary>
	private void AddArchiveBandwidthOptimizations()
	{
		InstallationManager instance = GetInstallationManager();
		_allArchiveBandwidthOptimizations.Clear();
		// All over an empty list is true, so with no connected installation the refresh continues
		// and produces an empty list.
		bool flag = _connectedInstallationIds.All(IsBandwithOptimizedPlaybackLicensedForInstallation);
		if (!flag)
		{
			DeactivateOptimization();
			return;
		}
		// Iterates a snapshot array, so the loop is unaffected if the connected list changes while
		// it runs.
		Guid[] connectedIds = _connectedInstallationIds.ToArray();
		foreach (Guid installationId in connectedIds)
		{
			InstallationFacade installation = instance.GetInstallation(installationId);
			// An unknown installation or one without an entity agent gives null here.
			var ret = installation?.EntityAgent?.GetHeavyweightEntityByID<HeavyweightEntities.VideoClassifications>((long)EntityID.VideoClassifications);
			// A failed fetch clears what has been merged so far and the selection, and raises the
			// list event; the loop then carries on, so later installations still add theirs and
			// the saved selection is reloaded at the end.
			if (!ret.IsOK())
			{
				DeactivateOptimization();
			}
			else if (ret?.ReturnValue != null)
			{
				// Union keeps the first of any items the comparer deems equal, so earlier
				// installations win: A with [X, Y] and B with [Y', Z], where Y' equals Y, gives
				// [X, Y, Z].
				_allArchiveBandwidthOptimizations = _allArchiveBandwidthOptimizations.Union(ret.ReturnValue.BandwidthOptimizations, _comparer).ToList();
			}
		}
		// Loaded before the list event fires; the selection event follows it, so listeners see the
		// new list first.
		VideoClassificationBandwidthOptimization? currentArchiveBandwidthOptimization = LoadArchiveBandwidthOptimization();
		this.AllArchiveBandwidthOptimizationsChanged?.Invoke();
		SetCurrentArchiveBandwidthOptimization(currentArchiveBandwidthOptimization);
	}

	/// <summary>
	/// Fails only when the installation's license agent exists and its license disables the
	/// feature; a missing installation or agent counts as licensed.
	/// </summary>
	private bool IsBandwithOptimizedPlaybackLicensedForInstallation(Guid installationId)
	{
		InstallationManager instance = GetInstallationManager();
		InstallationFacade installation = instance.GetInstallation(installationId);
		if (installation?.LicenseAgent != null && !installation.LicenseAgent.CurrentLicense.EnableBandwithOptimizedPlayback)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Overridable source of the installation manager, used by every method here that needs it.
	/// </summary>
	protected virtual InstallationManager GetInstallationManager()
	{
		return InstallationManager.GetInstance();
	}

	/// <summary>
	/// Clears the selection before the list, and since SetCurrentArchiveBandwidthOptimization
	/// persists, an active selection is also erased from configuration.
	/// </summary>
	private void DeactivateOptimization()
	{
		SetCurrentArchiveBandwidthOptimization(null);
		_allArchiveBandwidthOptimizations.Clear();
		this.AllArchiveBandwidthOptimizationsChanged?.Invoke();
	}

	public IEnumerable<VideoClassificationBandwidthOptimization> GetAllArchiveBandwidthOptimizations()
	{
		// Returns the internal list itself rather than a copy.
		return _allArchiveBandwidthOptimizations;
	}

	public VideoClassificationBandwidthOptimization? GetCurrentArchiveBandwidthOptimization()
	{
		return _currentVideoClassificationBandwidthOptimization;
	}

	public bool IsArchiveBandwidthOptimizationEnabled()
	{
		return GetCurrentArchiveBandwidthOptimization() != null;
	}

	public bool IsArchiveBandwidthOptimizationLicensed()
	{
		// Same check as the refresh; true when no installation is connected.
		return _connectedInstallationIds.All(IsBandwithOptimizedPlaybackLicensedForInstallation);
    }

	public void SetCurrentArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization? opt)
	{
		// Stores and notifies only on a change as judged by the comparer, so reapplying an equal
		// selection writes nothing and raises nothing.
		if (NeedToUpdateCurrentArchiveBandwidthOptimization(opt, _currentVideoClassificationBandwidthOptimization))
		{
			_currentVideoClassificationBandwidthOptimization = opt;
			// The storage target depends on how many installations are connected at the moment of
			// this call.
			StoreArchiveBandwidthOptimization(opt);
			RaiseCurrentArchiveBandwidthOptimizationChanged(opt);
		}
	}

	private bool NeedToUpdateCurrentArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization? newOptimization, VideoClassificationBandwidthOptimization? currentOptimization)
	{
		return !_comparer.Equals(newOptimization, currentOptimization);
	}

	private void RaiseCurrentArchiveBandwidthOptimizationChanged(VideoClassificationBandwidthOptimization? opt)
	{
		// The event is typed non-nullable but receives null when the selection is cleared. An
		// exception from a subscriber is logged and swallowed; as with any multicast delegate,
		// subscribers after the one that threw are not called.
		if (this.CurrentArchiveBandwidthOptimizationChanged != null)
		{
			try
			{
				this.CurrentArchiveBandwidthOptimizationChanged(opt!);
			}
			catch (Exception ex)
			{
				Log.Info("RaiseCurrentArchiveBandwidthOptimizationChanged", ex.GetType().Name + ": " + ex.Message);
			}
		}
	}

	private void StoreArchiveBandwidthOptimization(VideoClassificationBandwidthOptimization? opt)
	{
		// Two or more connected installations use the global multi-installation settings; zero or
		// one use per-installation settings, and with zero nothing is stored.
		if (_connectedInstallationIds.Count > 1)
		{
			StoreArchiveBandwidthOptimizationMultiInstallation(opt);
		}
		else
		{
			StoreArchiveBandwidthOptimizationSingleInstallation(opt);
		}
	}

	private void StoreArchiveBandwidthOptimizationSingleInstallation(VideoClassificationBandwidthOptimization? opt)
	{
		// Uses the first connected installation, the same one Load reads.
		Guid guid = _connectedInstallationIds.FirstOrDefault();
		if (guid != Guid.Empty)
		{
			InstallationSettings installationSettings = ConfigurationManager.Conf.GetInstallationSettings(guid);
			long? lastOptimizationId;
			if (opt == null)
			{
				lastOptimizationId = null;
			}
			else
			{
				lastOptimizationId = opt.ID;
			}

			// A null selection erases the saved ID.
			installationSettings.LastArchiveBandwidthOptimization = lastOptimizationId;
		}
	}

	private void StoreArchiveBandwidthOptimizationMultiInstallation(VideoClassificationBandwidthOptimization? opt)
	{
		if (opt == null)
		{
			// Clearing writes an empty name, resolution 0, and -1 for frame rate and quality; Load
			// checks only the name.
			ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationName = string.Empty;
			ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationResolutionId = 0;
			ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationFramerate = -1;
			ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationQuality = -1;
			return;
		}
		ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationName = opt.Name;
		ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationResolutionId = opt.ResolutionID;
		ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationFramerate = opt.FrameRate;
		ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationQuality = opt.Quality;
	}

	private VideoClassificationBandwidthOptimization? LoadArchiveBandwidthOptimization()
	{
		// Mirrors the branch in Store, so a selection saved while several installations were
		// connected is not found once only one is, and the reverse.
		if (_connectedInstallationIds.Count > 1)
		{
			// An empty name marks a cleared selection.
			if (string.IsNullOrEmpty(ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationName))
			{
				return null;
			}
			return LoadArchiveBandwidthOptimizationMultiInstallation();
		}
		return LoadArchiveBandwidthOptimizationSingleInstallation();
	}

	private VideoClassificationBandwidthOptimization? LoadArchiveBandwidthOptimizationSingleInstallation()
	{
		VideoClassificationBandwidthOptimization? videoClassificationBandwidthOptimization = null;
		Guid guid = _connectedInstallationIds.FirstOrDefault();
		if (guid != Guid.Empty)
		{
			long? storedId = ConfigurationManager.Conf.GetInstallationSettings(guid).LastArchiveBandwidthOptimization;
			if (storedId.HasValue)
			{
				// The saved ID is matched against the freshly merged list; if no merged
				// optimization has that ID, the result is null.
				videoClassificationBandwidthOptimization = _allArchiveBandwidthOptimizations.FirstOrDefault((VideoClassificationBandwidthOptimization opt2) => opt2.ID == storedId);
			}
		}
		return videoClassificationBandwidthOptimization;
	}

	/// <summary>
	/// Always builds a new object; Load returns null instead when the saved values are cleared.
	/// </summary>
	private VideoClassificationBandwidthOptimization LoadArchiveBandwidthOptimizationMultiInstallation()
	{
		// Built from the saved fields rather than looked up in the merged list, so its ID keeps
		// its default.
		return new VideoClassificationBandwidthOptimization
		{
			Name = ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationName,
			ResolutionID = ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationResolutionId,
			FrameRate = ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationFramerate,
			Quality = ConfigurationManager.Conf.LastMultiInstallationArchiveBandwidthOptimizationQuality
		};
	}
}
