/*
 * A bookmark made from a user comment. It takes the event ID, name, time and text from a
 * UserComment, and can also carry an entity. The setters are private, so DeepCopy builds its copy
 * through the parameterless constructor and an object initializer.
 */
using System;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEvents;

namespace SolneDor.Controls
{
    public class CommentBookmark : Bookmark
    {
        public long EventID
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public BookmarkType Type
        {
            get;
            private set;
        }

        public DateTime Timestamp
        {
            get;
            private set;
        }

        public string Text
        {
            get;
            private set;
        }

        public LightweightEntity Entity { get; set; }

        public CommentBookmark()
        {
        }

        public CommentBookmark(UserComment userComment)
        {
            this.EventID = userComment.EventID;
            this.Name = userComment.Name;
            // Bookmarks built from a comment always get the UserComment type.
            this.Type = BookmarkType.UserComment;
            this.Timestamp = userComment.Time;
            this.Text = userComment.Comment;
        }

        public CommentBookmark(UserComment userComment, LightweightEntity entity) : this(userComment)
        {
            this.Entity = entity;
        }

        /// <summary>
        /// Copies each property into a new instance. Entity is assigned as it stands.
        /// </summary>
        public CommentBookmark DeepCopy()
        {
            return new CommentBookmark()
            {
                EventID = EventID,
                Name = Name,
                Text = Text,
                Timestamp = Timestamp,
                Type = Type,
                Entity = Entity
            };
        }

        /// <summary>
        /// Explicit implementation of Bookmark, which forwards to the typed DeepCopy so both calls
        /// give the same result.
        /// </summary>
        Bookmark Bookmark.DeepCopy()
        {
            return DeepCopy();
        }
    }
}
