/*
 * Grid object for a web page entity that exposes its URL and notifies listeners when it changes.
 * The constructor casts the entity to WebPage and runs Init, which copies the entity's URL into
 * Url once base initialisation succeeds.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media
{
    public  class WebPageGridObject : GridObjectImpl
    {
        protected string UrlProperty;
        protected WebPage WebPageEnt;

        public event Action<string> UrlChangedEvent;

        /// <summary>
        /// Raises UrlChangedEvent only for a different value, so handlers added after construction
        /// miss the initial URL.
        /// </summary>
        public string Url
        {
            get { return this.UrlProperty; }
            set
            {
                if (this.UrlProperty != value)
                {
                    this.UrlProperty = value;

                    if (UrlChangedEvent != null)
                    {
                        UrlChangedEvent(value);
                    }
                }
            }
        }

        public WebPageGridObject(HeavyweightEntity entity) : base(entity)
        {
            WebPageEnt = (WebPage) base.EntityProperty;
            this.Init();
        }

        public override Error Init()
        {
            Error err = base.Init();

            if (err != Error.OK) return err;

            Url = WebPageEnt.URL;

            return Error.OK;
        }

    }
}
