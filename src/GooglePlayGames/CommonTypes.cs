/*
 * Declares contracts from the Google Play Games plugin that UtilityManager imports, with no
 * implementations of its own. The events part has an EventVisibility enum, a read-only IEvent and
 * an IEventsClient that fetches all events or one event, answering through callbacks that carry a
 * ResponseStatus, and increments an event by a step count. The saved-game part has a DataSource
 * choice between cache-or-network and network-only, and a listener that resolves conflicts by
 * returning the byte array to keep. In ResponseStatus and UIStatus, positive codes mean success
 * and negative codes mean failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;

namespace GooglePlayGames {
    /// <summary>
    /// Internal, so only code in the same assembly can use it; it takes an id, a progress value as
    /// a double, and a callback that receives a bool result.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, System.Action<bool> callback);
}

#region Events API.

namespace GooglePlayGames.BasicApi.Events {
    /// <summary>
    /// Events API.
    /// </summary>
    public enum EventVisibility {

        /// <summary>
        /// The event is not shown to players who have not unlocked it.
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// The event is shown to all players at all times.
        /// </summary>
        Revealed = 2
    }

    /// <summary>
    /// Events API.
    /// </summary>
    public interface IEvent {

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        string Id { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the image URL.
        /// </summary>
        /// <value>The image URL.</value>
        string ImageUrl { get; }

        /// <summary>
        /// Gets the current count.
        /// </summary>
        /// <value>The current count.</value>
        ulong CurrentCount { get; }

        /// <summary>
        /// Gets the visibility.
        /// </summary>
        /// <value>The visibility.</value>
        EventVisibility Visibility { get; }
    }

    /// <summary>
    /// Events API.
    /// </summary>
    public interface IEventsClient {
        /// <summary>
        /// Fetchs all events.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="callback">Callback.</param>
        void FetchAllEvents(DataSource source,
                            Action<ResponseStatus, 
                                   List<IEvent>> callback);

        /// <summary>
        /// Fetchs the event.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="callback">Callback.</param>
        void FetchEvent(DataSource source, 
                        string eventId,
                        Action<ResponseStatus, 
                               IEvent> callback);

        /// <summary>
        /// Increments the event.
        /// </summary>
        /// <param name="eventId">Event identifier.</param>
        /// <param name="stepsToIncrement">Steps to increment.</param>
        void IncrementEvent(string eventId, 
                            uint stepsToIncrement);
    }
}
#endregion

namespace GooglePlayGames.BasicApi {

    #region SavedGame API.
    /// <summary>
    /// Where to read data from (cache or network).
    /// </summary>
    /// <remarks>If there is a conflict between cache data and network, the
    /// conflict resolution will decide which data to use.</remarks>
    public enum DataSource {

        /// <summary>
        /// Read from the cache, where if not data is available, read from network.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Read from the network, failing if the network is not available.
        /// </summary>
        ReadNetworkOnly = 1
    }

    /// <summary>
    /// Callback for loading or resolving conflicts in a saved game.
    /// </summary>
    public interface OnStateLoadedListener {

        /// <summary>
        /// Raises the state loaded event when the data.
        /// </summary>
        void OnStateLoaded(bool success, int slot, byte[] data);

        /// <summary>
        /// Raises the state conflict event.
        /// </summary>
        /// <returns>The with which to resolve the conflict. This should be a
        /// a byte array.</returns>
        /// <param name="slot">The slot with the conflict.</param>
        /// <param name="localData">The data locally on the device.</param>
        /// <param name="serverData">The data on the server.</param>
        byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData);

        /// <summary>
        /// Raises the state saved event.
        /// </summary>
        /// <remarks>This currently is also called when a resolution is 
        /// reached, regardless of whether the resolution is successful.</remarks>
        void OnStateSaved(bool success, int slot);
    }
    #endregion

    /// <summary>
    /// Invitation received delegate.
    /// </summary>
    public delegate void InvitationReceivedDelegate(Multiplayer.Invitation invitation, 
                                                    bool shouldAutoAccept);

    /// <summary>
    /// Defines status codes for the result of an attempted authentication action.
    /// </summary>
    public enum ResponseStatus {

        /// <summary>
        /// The callback was successful. This is always the value when authenticating.
        /// </summary>
        Success = 1,

        /// <summary>
        /// The response was successful, but used an older cached copy.
        /// </summary>
        SuccessWithStale = 2,

        /// <summary>
        /// License verification failed.
        /// </summary>
        LicenseCheckFailed = -1,

        /// <summary>
        /// An internal error occurred. 
        /// </summary>
        InternalError = -2,

        /// <summary>
        /// The user is not authorized to perform this action.
        /// </summary>
        NotAuthorized = -3,

        /// <summary>
        /// The game version is out of date and needs updating.
        /// </summary>
        VersionUpdateRequired = -4,

        /// <summary>
        /// The operation timed out.
        /// </summary>
        Timeout = -5
    }

    /// <summary>
    /// Defines status codes from attempting to show an in-game view of Google+ functionality.
    /// </summary>
    public enum UIStatus {

        /// <summary>
        /// The view was shown successfully.
        /// </summary>
        Valid = 1,

        /// <summary>
        /// An internal error occurred.
        /// </summary>
        InternalError = -2,

        /// <summary>
        /// The user is not authorized to perform this action.
        /// </summary>
        NotAuthorized = -3,

        /// <summary>
        /// The game version is out of date and needs updating.
        /// </summary>
        VersionUpdateRequired = -4,

        /// <summary>
        /// The operation timed out.
        /// </summary>
        Timeout = -5,

        /// <summary>
        /// The user closed the user interface.
        /// </summary>
        UserClosedUI = -6,

        /// <summary>
        /// The user interface is busy.
        /// </summary>
        UiBusy = -12
    }
}
