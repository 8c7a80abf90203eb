/*
 * Keeps a web-page grid object's URL string and this view model's Uri in step, whichever side
 * changes first, and offers a Home command. The object's change event and the Url setter both
 * route through OnUrlPropertyChanged, and the titlebar text follows the absolute URI. Dispose
 * unhooks the event.
 */
using System;
using System.Windows.Input;
using SolneDor.Base;
using SolneDor.Media.GridObjects;

namespace SolneDor.Controls
{
	public class WebPageGridObjectViewModel : GridObjectViewModel
	{
		private string _urlTitlebarProperty = "No Name Map";
		private Uri _urlProperty;

		public WebPageGridObjectViewModel(WebPageGridObject gridObject) : base(gridObject)
		{
			WebPageGridObject = gridObject;
			gridObject.UrlChangedEvent += OnUrlPropertyChanged;
			// Because the object already holds this string, this call fills the Uri property from
			// it.
			OnUrlPropertyChanged(gridObject.Url);

			// Captured once, so Home returns to the starting address rather than the current one.
			string homeUrl = gridObject.Url;
			GoHomeCommand = new RelayCommand(param => Url = String2Uri(homeUrl));
		}

		public ICommand GoHomeCommand { get; set; }

		public ICommand GoBackCommand { get; set; }

		public ICommand GoForwardCommand { get; set; }

		public ICommand ReloadCommand { get; set; }

		public ICommand StopCommand { get; set; }

		protected WebPageGridObject WebPageGridObject;

		public Uri Url
		{
			get { return _urlProperty; }
			set
			{
				if (Set(ref _urlProperty, value, nameof(Url)))
				{
					UrlTitlebarText = value.AbsoluteUri;
					OnUrlPropertyChanged(value.ToString());
				}
			}
		}

		public string UrlTitlebarText
		{
			get { return _urlTitlebarProperty; }
			set
			{
				if (Set(ref _urlTitlebarProperty, value, nameof(UrlTitlebarText)))
				{
					OnUrlChanged();
				}
			}
		}

		protected virtual void OnUrlChanged()
		{

		}

		protected virtual void OnUrlPropertyChanged(string newState)
		{
			// The object is updated first; the Uri is updated only when the object already
			// matches, so each call changes at most one side.
			if (WebPageGridObject.Url != newState)
				WebPageGridObject.Url = newState;
			else if (Url != String2Uri(newState))
				Url = String2Uri(newState);
		}

		public override void Dispose()
		{
			WebPageGridObject.UrlChangedEvent -= OnUrlPropertyChanged;
			base.Dispose();
		}

		public static Uri String2Uri(string url)
		{
			if (string.IsNullOrEmpty(url))
				return new Uri("about:blank");

			if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("file:///"))
				url = "http://" + url;
			Uri uriResult = null;
			try
			{
				uriResult = new Uri(url);
			}
			catch (UriFormatException)
			{
				return new Uri("about:blank");
			}

			return uriResult;
		}
	}
}
