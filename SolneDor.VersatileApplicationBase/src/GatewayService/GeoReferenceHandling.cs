/*
 * Handles coordinates reported by a session. It only logs them, together with a map link built
 * from the position, and reports OKAY. Nothing is stored or passed on, and altitude and direction
 * appear only in the first log line.
 */
using System;
using System.Globalization;
using SolneDor.Base;

namespace SolneDor.GatewayService
{
    internal class GeoReferenceHandling : Handling
    {
        public GeoReferenceHandling( IGatewayServiceLogic gatewayServiceLogic ) : base( gatewayServiceLogic )
        {
        }

        public ErrorObject Send_Coordinates( SessionContext session, double latitude, double longitude, double altitude, float direction )
        {
            var errorReturn = new ErrorObject();

            try
            {
                // The fixed pattern gives five decimals and at least three integer digits with a
                // dot separator under any culture. For example, 48.1 becomes "048.10000" and -7.5
                // becomes "-007.50000".
                var lat = latitude.ToString( "000.00000", CultureInfo.InvariantCulture );
                var lon = longitude.ToString( "000.00000", CultureInfo.InvariantCulture );
                // This line formats the raw values with the current culture, unlike the invariant
                // strings used for the link below.
                Log.Info( "Send_Coordinates", string.Format( "Session " + session.SessionID + " send coordinates with lat={0} lon={1} alt={2} direction={3}.", latitude, longitude, altitude, direction ) );
                Log.Info( "Send_Coordinates", "http://www.openstreetmap.org/?mlat=" + lat + "&mlon=" + lon + "#map=16/" + lat + "/" + lon );
                errorReturn.SetError( ErrorCode.OKAY, session.Culture );

            }
            catch( Exception e )
            {
                Log.Error( "Send_Coordinates", " Exception occured: " + e.Message );
                // Failures return GENERAL_ERROR with no culture.
                errorReturn.SetError( ErrorCode.GENERAL_ERROR, null );
                return errorReturn;
            }

            return errorReturn;
        }
    }
}
