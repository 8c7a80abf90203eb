/*
 * Video content for one viewport. It is filled by wrapping a camera in a carousel entry and adding
 * that entry to the base class's carousel, either from a camera id resolved through the adapter or
 * from a camera object passed in directly.
 */
using System;
using Ocularis;
using System.Windows.Forms;

namespace CayugaAdapter
{
    public class CayugaViewContent : VideoContent
    {
        private bool m_bIsCarousel = false;
        private bool m_bIsEmpty = false;
        
        public void CreateNewVideoContent(CayugaViewPort ViewPort)
        {
            m_bIsCarousel = true;
            m_bIsEmpty = false;
        }

        public override Control GetConfigControl()
        {
            return null;
        }

        /// <summary>
        /// Resolves the id through the adapter first; SetCamera below adds an entry the same way
        /// but skips the lookup.
        /// </summary>
        public void BuildVideoContent(INVRAdapter adapter, string contentId)
        {
            CarouselEntry entry = new CarouselEntry();
            ICamera cam = adapter.GetCameraById(contentId);
            entry.Create(cam, TimeSpan.Zero, -1);
            base.AddCarouselEntry(entry);
        }

        internal void SetCamera(ICamera camera)
        {
            CarouselEntry entry = new CarouselEntry();
            entry.Create(camera, TimeSpan.Zero, -1);
            base.AddCarouselEntry(entry);
        }

        protected override void UpdateSettings()
        {
        }
    }
}
