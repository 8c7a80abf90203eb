/*
 * A grid object for a web page entity. It exposes a changeable Url, seeded from the entity, and
 * raises UrlChangedEvent whenever the Url changes.
 */
using System;
using SolneDor.Base;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;

namespace SolneDor.Media.GridObjects
{
	public sealed class WebPageGridObject : GridObjectImpl
	{
		private string _urlProperty;
		public event Action<string> UrlChangedEvent;

		/// <summary>
		/// Raises UrlChangedEvent only when the value differs; assigning the same string is silent.
		/// </summary>
		public string Url
		{
			get { return this._urlProperty; }
			set
			{
				if (this._urlProperty != value)
				{
					this._urlProperty = value;
					if (this.UrlChangedEvent != null)
					{
						this.UrlChangedEvent(value);
					}
				}
			}
		}

		/// <summary>
		/// Always returns the entity's URL, even after Url was changed.
		/// </summary>
		public string OriginalUrl
		{
			get { return this._webPageEnt.URL; }
		}

		public WebPageGridObject(HeavyweightEntity entity)
			: base(entity)
		{
            _webPageEnt = (WebPage)EntityProperty;
            Init();
		}

        /// <summary>
        /// If the base initialisation fails, its error is returned and Url is left untouched.
        /// </summary>
        public override Error Init()
        {
            Error error = base.Init();
            if (error != Error.OK)
                return error;

            Url = _webPageEnt.URL;

            return Error.OK;
        }

		private readonly WebPage _webPageEnt;
    }
}
