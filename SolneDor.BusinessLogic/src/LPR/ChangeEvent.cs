/*
 * Records, for one entity at one time, which cameras and layers it is linked to. Linked IDs are
 * checked against the installation's entities and sorted into cameras or layers. Other code can
 * only read those lists through read-only views.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using SolneDor.Base;

namespace SolneDor.BusinessLogic.LPR
{
    public class ChangeEvent : TimeInfo
    {
        /// <summary>
        /// Set to 1 unless the caller assigns a value.
        /// </summary>
        public long EntityID = 1;

        public ICollection<long> Cams
        {
            // Each call wraps the live list in a new read-only view, so callers see later
            // additions but cannot add items themselves.
            get { return new ReadOnlyCollection<long>( _camsProperty ); }
        }

        public ICollection<long> Layers
        {
            get { return new ReadOnlyCollection<long>( _layersProperty ); }
        }

        public void AddAssociatedEntity( long id, Guid installationID )
        {
            // Looks up the ID in the given installation; the entity decides which list the ID goes
            // into.
            LightweightEntity entity = InstallationManager.GetInstance().GetInstallation( installationID ).EntityAgent.GetLightweightEntity( id );

            // Unknown IDs, and entities that are neither camera nor layer, are skipped without
            // error; duplicates are not checked.
            if( entity != null )
            {
                if( entity.IsEqualOrSubtypeOf( EntityType.Cam ) )
                {
                    _camsProperty.Add( id );
                }
                else if( entity.IsEqualOrSubtypeOf( EntityType.Layer ) )
                {
                    _layersProperty.Add( id );
                }
            }
        }

        /// <summary>
        /// Adds each ID in turn, so the same rules and lookups apply to every one.
        /// </summary>
        public void AddAssociatedEntities( IEnumerable<long> entities, Guid installationID )
        {
            foreach( long id in entities )
            {
                AddAssociatedEntity( id, installationID );
            }
        }

        private List<long> _camsProperty = new List<long>();
        private List<long> _layersProperty = new List<long>();

        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            // Shows both the numeric time and Time, followed by cameras and then layers, each with
            // a count that says whether to use the plural.
            text.AppendFormat( "ChangeEvent for {0} @ {1} / {2}, ", EntityID, TimeAsLong, Time );

            if ( _camsProperty.Count == 0 )
            {
                text.Append( "no cams" );
            }
            else
            {
                text.AppendFormat( "{0} cam{1}", _camsProperty.Count, _camsProperty.Count == 1 ? "" : "s" );

                foreach ( long cam in _camsProperty )
                {
                    text.AppendFormat( ", {0}", cam );
                }
            }

            if ( _layersProperty.Count == 0 )
            {
                text.Append( ", no layers" );
            }
            else
            {
                text.AppendFormat( ", {0} layer{1}", _layersProperty.Count, _layersProperty.Count == 1 ? "" : "s" );

                foreach ( long layer in _layersProperty )
                {
                    text.AppendFormat( ", {0}", layer );
                }
            }

            return text.ToString();
        }
    }
}
