/*
 * Gateway handlers that list, create or change, and delete bookmarks, which are stored as
 * Commentary events of type UserComment. Each handler checks View rights through
 * GatewayServiceLogic, then queries or changes events through Installation.EventAgent. Each
 * handler reports its outcome only through the returned error object, whose code uses the session
 * culture. Any exception is logged and turned into ErrorCode.UNKNOWN, with no culture passed.
 */
using System;
using System.Collections.Generic;
using SolneDor;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    /// <summary>
    /// GatewayServiceLogic comes from the Handling base class, which receives the instance passed
    /// to this constructor.
    /// </summary>
    class BookmarkHandling : Handling
    {
        public BookmarkHandling(IGatewayServiceLogic gatewayServiceLogicImpl)
            : base(gatewayServiceLogicImpl)
        {
        }

        // bookmark
        /// <summary>
        /// Request the bookmark list
        /// </summary>
        /// <param name="context"></param>
        /// <param name="cameraEntityID"></param>
        /// <param name="startTimestamp"></param>
        /// <param name="stopTimestamp"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public BookmarkEntities Request_Bookmark_List(
            SessionContext context,
            long cameraEntityID,
            long startTimestamp,
            long stopTimestamp,
            string keywords)
        {
            // The same object carries both the list and the error code back to the caller.
            BookmarkEntities entities = new BookmarkEntities();

            try
            {
                // Rights are checked against the camera named in the request before any event
                // query runs.
                if (this.GatewayServiceLogic.CheckUserRights(context, cameraEntityID, RightType.View))
                {
                    // A blank or whitespace-only keyword string is passed to the query as null
                    // instead of as text.
                    if (string.IsNullOrWhiteSpace(keywords))
                    {
                        keywords = null;
                    }

                    // The camera ID goes in the third array and the type filter is limited to
                    // Commentary. The time window comes straight from the caller.
                    MethodResult<List<HeavyweightEvent>> events = Installation.EventAgent.GetSingleEvents(
                        new long[0],
                        new EventType[] { EventType.Commentary },
                        new long[] { cameraEntityID },
                        new long[0],
                        keywords,
                        startTimestamp,
                        stopTimestamp,
                        -1);

                    // If the query fails, the agent's error is reported with an empty list.
                    if (events.Result == Error.OK)
                    {
                        // The foreach casts each event to UserComment. An event of any other type
                        // throws InvalidCastException, which the catch below turns into UNKNOWN
                        // with a null list.
                        foreach (UserComment comment in events.ReturnValue)
                        {
                            BookmarkEntityInfo info = new BookmarkEntityInfo(
                                comment.Name,
                                comment.EventID,
                                comment.Comment,
                                comment.SourceID,
                                comment.TimeAsLong,
                                Error.OK);
                            entities.Entities.Add(info);
                        }

                        entities.SetError(ErrorCode.OK, context.Culture);
                    }
                    else
                    {
                        entities.SetError(events.Result.Code, context.Culture);
                    }
                }
                else
                {
                    entities.SetError(ErrorCode.RETYPE_NO_RIGHT_TO_ACCESS, context.Culture);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Request_Bookmark_List", " Exception occured: " + ex.Message);
                // Entities is set to null on this path, so callers must not assume the list exists
                // when the code is UNKNOWN.
                entities.SetError(ErrorCode.UNKNOWN);
                entities.Entities = null;
                return entities;
            }

            return entities;
        }

        /// <summary>
        /// Creates or modify a bookmark
        /// </summary>
        /// <param name="context"></param>
        /// <param name="cameraEntityID"></param>
        /// <param name="bookmarkID"></param>
        /// <param name="timestamp"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public ErrorObject Set_Bookmark(
            SessionContext context,
            long cameraEntityID,
            long bookmarkID,
            long timestamp,
            string name,
            string description)
        {
            // The caller receives only an error code; the new bookmark's ID is not returned.
            ErrorObject entities = new ErrorObject();

            try
            {
                // The target camera is checked first. An edit then also checks the stored
                // bookmark's old camera, so moving a bookmark needs View on both cameras.
                if (this.GatewayServiceLogic.CheckUserRights(context, cameraEntityID, RightType.View))
                {
                    // A positive ID means an edit. Zero or a negative ID creates a new bookmark.
                    if (bookmarkID > 0)
                    {
                        // The lookup is by event ID alone: the ID goes in the first array, and the
                        // camera array is left empty.
                        MethodResult<List<HeavyweightEvent>> events = Installation.EventAgent.GetSingleEvents(
                            new long[] { bookmarkID },
                            new EventType[] { EventType.Commentary },
                            new long[0],
                            new long[0],
                            null,
                            -1,
                            -1, -1);

                        // If the lookup fails, returns nothing, or the first event is not a
                        // UserComment, no change is made and the code still falls through to set
                        // OK below.
                        if (events.Result == Error.OK && events.ReturnValue.Count > 0 && events.ReturnValue[0] is UserComment)
                        {
                            UserComment comment = events.ReturnValue[0] as UserComment;

                            if (!this.GatewayServiceLogic.CheckUserRights(context, comment.SourceID, RightType.View))
                            {
                                entities.SetError(ErrorCode.RETYPE_NO_RIGHT_TO_ACCESS, context.Culture);
                                return entities;
                            }

                            // A change is made by deleting the old event and announcing a copy
                            // under a new EventID. The bookmark's ID therefore changes on every
                            // edit. If the delete fails, its error is returned and nothing is announced.
                            Error deleteError = Installation.EventAgent.DeleteSingleEvent(bookmarkID, VmsTimeout.Default);
                            if (deleteError != Error.OK)
                            {
                                entities.SetError(deleteError.Code, context.Culture);
                                return entities;
                            }

                            // The loaded comment object is reused, so fields not overwritten here,
                            // such as InstallationID, keep their stored values.
                            comment.Name = name;
                            comment.TimeAsLong = timestamp;
                            comment.Comment = description;
                            comment.CauseID = context.GetUserID();
                            comment.SourceID = cameraEntityID;
                            // A fresh ID is drawn from EntityAgent.NextId, so the announced copy
                            // never reuses the deleted bookmarkID.
                            comment.EventID = Installation.EntityAgent.NextId;

                            Installation.Announce(comment);
                        }
                    }
                    else
                    {
                        // The new-bookmark path fills the same fields as an edit. It also sets
                        // InstallationID, which an edit inherits from the stored comment.
                        UserComment comment = new UserComment();

                        comment.Name = name;
                        comment.TimeAsLong = timestamp;
                        comment.Comment = description;
                        comment.CauseID = context.GetUserID();
                        comment.SourceID = cameraEntityID;
                        comment.EventID = Installation.EntityAgent.NextId;
                        comment.InstallationID = Installation.InstallationID;

                        Installation.Announce(comment);
                    }

                    // OK is reported once the announce calls have returned; their outcome is not
                    // inspected.
                    entities.SetError(ErrorCode.OK, context.Culture);
                }
                else
                {
                    entities.SetError(ErrorCode.RETYPE_NO_RIGHT_TO_ACCESS, context.Culture);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Set_Bookmark", " Exception occured: " + ex.Message);
                entities.SetError(ErrorCode.UNKNOWN);
                return entities;
            }

            return entities;
        }


        /// <summary>
        /// Deletes a bookmark
        /// </summary>
        /// <param name="context"></param>
        /// <param name="bookmarkID"></param>
        /// <returns></returns>
        public ErrorObject Delete_Bookmark(
            SessionContext context,
            long bookmarkID)
        {
            // The object is returned as built if the bookmark is not found, because SetError is
            // called only on the paths inside the lookup check.
            ErrorObject result = new ErrorObject();

            try
            {
                // No camera is passed in, so the bookmark is loaded first to learn which camera
                // owns it.
                MethodResult<List<HeavyweightEvent>> events = Installation.EventAgent.GetSingleEvents(
                            new long[] { bookmarkID },
                            new EventType[] { EventType.Commentary },
                            new long[0],
                            new long[0],
                            null,
                            -1,
                            -1, -1);

                if (events.Result == Error.OK && events.ReturnValue.Count > 0 && events.ReturnValue[0] is UserComment)
                {
                    UserComment comment = events.ReturnValue[0] as UserComment;
                    // Rights are checked against the stored SourceID, the camera the bookmark
                    // currently belongs to.
                    if (this.GatewayServiceLogic.CheckUserRights(context, comment.SourceID, RightType.View))
                    {
                        // The agent's error code is passed through unchanged when the delete
                        // fails.
                        Error error = Installation.EventAgent.DeleteSingleEvent(bookmarkID, VmsTimeout.Default);
                        if (error == Error.OK)
                        {
                            result.SetError(ErrorCode.OK, context.Culture);
                        }
                        else
                        {
                            result.SetError(error.Code, context.Culture);
                        }
                    }
                    else
                    {
                        result.SetError(ErrorCode.RETYPE_NO_RIGHT_TO_ACCESS, context.Culture);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error("Delete_Bookmark", " Exception occured: " + ex.Message);
                result.SetError(ErrorCode.UNKNOWN);
                return result;
            }

            return result;
        }
    }
}
