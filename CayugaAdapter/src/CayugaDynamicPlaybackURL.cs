namespace CayugaAdapter
{
    class CayugaDynamicPlaybackURL : Ocularis.DynamicPlaybackURL
    {
        /// <summary>
        /// URL that is returned to Ocularis to do the playback
        /// </summary>
        internal string URL { get; set; }

        /// <summary>
        /// To satisfy the implementation contract of the DynamicPlaybackURL class
        /// we simply need to return our URL
        /// </summary>
        /// <returns></returns>
        public override string GetUrlString()
        {
            // Returns null until URL has been assigned, so the playback link must be set before
            // this object is handed out.
            return this.URL;
        }
    }
}
