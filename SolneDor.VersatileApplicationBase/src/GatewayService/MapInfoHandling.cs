/*
 * Builds the map description sent to a gateway client. Request_Map_Info loads a map entity by ID
 * and checks that it is a map type, that the session may list it, and that it and its parents are
 * enabled. It then fills in the ID, the name, a Base64 JPEG background and the list of placed
 * elements. The background comes from a stored blob (rendered first when it is a PDF), from a
 * built-in default when the blob fails to load, or from the entity's own image data when no blob
 * ID is set. GenerateMapElements turns each usable layout element into a MapElementInfo with a
 * general type and a Base64 PNG icon, and the two GenerateBase64JpegImage overloads do the
 * encoding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using SolneDor.BusinessLogic;
using SolneDor.BusinessLogic.HeavyweightEntities;
using SolneDor.Base;
using SolneDor.DataAccess;
using SolneDor.Media;
using SolneDor.ImageResources;

namespace SolneDor.GatewayService
{
    internal class MapInfoHandling : Handling
    {
        public MapInfoHandling(IGatewayServiceLogic gatewayServiceLogic)
            : base(gatewayServiceLogic)
        {
        }

        /// <summary>
        /// Returns a MapInfo on every path. Map data is filled only when all checks pass, and
        /// ErrorCode.OK is set last. If the entity exists but is not a map type, or it or a parent
        /// is disabled, no further SetError call is made here.
        /// </summary>
        public MapInfo Request_Map_Info(long mapEntityID, SessionContext context)
        {
            MapInfo mapInfo = new MapInfo();
            try
            {
                ////search for MapEntity
                MethodResult<MapEntity> mapEntityMethodResult = Installation.EntityAgent.GetHeavyweightEntityByID<MapEntity>(mapEntityID);
                bool isEntityMapEntity = false;
                
                // All three checks must pass before ReturnValue is used. A null result, a non-OK
                // error or a null entity each lead to MapNotFound and leave isEntityMapEntity
                // false, so the rest of the method is skipped.
                if (mapEntityMethodResult != null && SolneDor.Base.Error.OK == mapEntityMethodResult.Result && null != mapEntityMethodResult.ReturnValue)
                {
                    // Accepts MapEntity and its subtypes; an entity of any other type under this
                    // ID leaves the map unfilled.
                    isEntityMapEntity = Installation.EntityAgent.IsEqualOrSubtypeOf(EntityType.MapEntity, mapEntityMethodResult.ReturnValue.Type);
                }
                else
                {
                    mapInfo.SetError(ErrorCode.MapNotFound, context.Culture);
                }

                //visual indication if this is a map folder and not a real map
                if (isEntityMapEntity)
                {
                    //check user rights
                    if (!GatewayServiceLogic.CheckUserRights(context, mapEntityID, new RightType[] { RightType.List }))
                        mapInfo.SetError(ErrorCode.Noright_SearchList, context.Culture);

                    //is map and all parent entities are enabled
                    else if (Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(mapEntityID))
                    {
                        // Reached only when the session holds the List right on the map and the
                        // map and all its parents are enabled and without error.
                        mapInfo.MapID = mapEntityMethodResult.ReturnValue.ID;
                        mapInfo.MapName = mapEntityMethodResult.ReturnValue.Name;

                        // retrieve background image
                        long backgroundImageBlobID = mapEntityMethodResult.ReturnValue.BackgroundImageBlobId;
                        // A positive blob ID selects the stored background; zero or a negative ID
                        // falls back to the entity's ImageData below.
                        if (backgroundImageBlobID > 0)
                        {
                            MethodResult<Blob> getBlobResult = Installation.EntityAgent.GetBlob(backgroundImageBlobID);
                            if (getBlobResult.Result == Error.OK)
                            {
                                if (mapEntityMethodResult.ReturnValue.IsPdfBackground)
                                {
                                    // Only the first data chunk of the blob is used. The rendered
                                    // bitmap goes to the Image overload, which disposes it and
                                    // does not catch encoding errors, so those reach the outer
                                    // catch.
                                    System.Drawing.Image image = new PdfRenderer(getBlobResult.ReturnValue.Data[0]).RenderPdfToBitmap();
                                    mapInfo.BackgroundImage = GenerateBase64JpegImage(image);
                                }
                                else
                                {
                                    mapInfo.BackgroundImage = GenerateBase64JpegImage(getBlobResult.ReturnValue.Data[0]);
                                }
                            }
                            else
                            {
                                // A failed blob load does not fail the request: it is logged as a
                                // warning and the built-in default background is sent instead.
                                Log.Warn("Request_Map_Info", String.Format("Map {0} could not load background image: ${1}", mapInfo.MapName, getBlobResult.Result));
                                SingleImageBlob sib = new SingleImageBlob();
                                mapInfo.BackgroundImage = GenerateBase64JpegImage(sib.GetBytesOfDefaultBackgroundImage());
                            }
                        }
                        else
                        {
                            mapInfo.BackgroundImage = GenerateBase64JpegImage(mapEntityMethodResult.ReturnValue.ImageData);
                        }

                        // retrieve map elements
                        mapInfo.MapElements.AddRange(GenerateMapElements(mapEntityMethodResult.ReturnValue.LayoutElements, context.Type));
                        // Set only after the elements are added, so an exception while building
                        // them ends in the catch with ExceptionOccured instead.
                        mapInfo.SetError(ErrorCode.OK, context.Culture);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Request_Map_Info", " Exception occured: " + ex.Message);
                Log.Error("Request_Map_Info", ex.StackTrace);
                mapInfo.SetError(ErrorCode.ExceptionOccured);
                // On exception the element list becomes null, while any ID, name or background
                // already set stays in the returned object.
                mapInfo.MapElements = null;
                return mapInfo;
            }
            return mapInfo;
        }

        /// <summary>
        /// Walks the layout elements in order and builds one MapElementInfo for each remaining
        /// element. It skips elements whose entity or a parent is disabled or in error, every
        /// VisionLock, and elements whose lightweight entity cannot be found. The foreach casts
        /// every item to MapElement, so an item of another type throws and ends the whole request
        /// in its catch.
        /// </summary>
        private IEnumerable<MapElementInfo> GenerateMapElements(IEnumerable layoutElements, CLIENTTYPE clientType)
        {
            List<MapElementInfo> mapElements = new List<MapElementInfo>();
            foreach (MapElement me in layoutElements)
            {
                ////get entities entity type
                EntityType me_entityType = Installation.EntityAgent.GetType(me.ID);

                // Camera is the fallback: an entity type not listed below and not a VIDEOSOURCE
                // subtype still appears as a camera.
                GeneralEntityType mapElementGeneralType = GeneralEntityType.Camera;

                if (!Installation.EntityAgent.IsEntityAndAllParentsEnabledAndWithoutError(me.ID))
                    continue;

                switch (me_entityType)
                {
                    case EntityType.WEBPAGE: mapElementGeneralType = GeneralEntityType.WebPage; break;
                    case EntityType.VIDEOSOURCE: mapElementGeneralType = GeneralEntityType.Camera; break;
                    case EntityType.MapEntity: mapElementGeneralType = GeneralEntityType.Map; break;
                    case EntityType.VisionLayerEntity: mapElementGeneralType = GeneralEntityType.Layer; break;
                    case EntityType.TriggerButton: mapElementGeneralType = GeneralEntityType.Button; break;
                    case EntityType.VisionLock: continue;
                    case EntityType.IOCONFIGURATION_INPUT: mapElementGeneralType = GeneralEntityType.Inputs; break;
                    // Inputs and outputs both map to GeneralEntityType.Inputs.
                    case EntityType.IOCONFIGURATION_OUTPUT: mapElementGeneralType = GeneralEntityType.Inputs; break;
                    default:
                        if (Installation.EntityAgent.IsEqualOrSubtypeOf(EntityType.VIDEOSOURCE, me_entityType))
                        {
                            mapElementGeneralType = GeneralEntityType.Camera;
                        }
                        break;
                }

                // Stays empty when the element has no icon or loading it fails, and is passed
                // unchanged to the element.
                string imageData = String.Empty;

                // get element image
                LightweightEntity entity = InstallationManager.GetLightweightEntity(Installation.InstallationID, me.ID);
                if (entity != null)
                {
                    Image img;
                    try
                    {
                        // Icons are fetched at size 64 from the image cache; any failure counts as
                        // no icon rather than dropping the element.
                        img = ImageCacheManager.GetImage(Installation.InstallationID, entity.MediaID, 64);
                    }
                    catch (Exception)
                    {
                        img = null;
                    }

                    if (img != null)
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            img.Save(stream, ImageFormat.Png);
                            imageData = GatewayServiceLogic.GetMemoryAsBase64(stream);
                        }
                    }

                    // Positions are stored as hundredths, so X = 50 gives 0.5 in the element. Size
                    // and rotation pass through unchanged, except that web clients always get size
                    // 2.
                    float sizeModifier = me.Size;

                    //for webclient map elements are size 2
                    if (clientType == CLIENTTYPE.Webclient)
                    {
                        sizeModifier = 2;
                    }

                    //create map element
                    MapElementInfo map_element = new MapElementInfo(me.ID, entity.Name, mapElementGeneralType, me.X / 100f, me.Y / 100f, sizeModifier, me.RotationAngle, false, me.ShowLabelAlways, me.FieldOfView, imageData);
                    //add map element to list
                    mapElements.Add(map_element);
                }
            }
            return mapElements;
        }

        /// <summary>
        /// Decodes stored image bytes in any format GDI+ can read and re-encodes them as Base64
        /// JPEG. Null, empty or undecodable data throws inside the try and gives an empty string,
        /// logged at info level.
        /// </summary>
        private string GenerateBase64JpegImage(byte[] imageData)
        {
            string image = string.Empty;

            try
            {
                using (MemoryStream ms = new MemoryStream(imageData))
                {
                    // A GDI+ image must be used while its source stream is open; the Image
                    // overload saves and disposes it before this using block closes the stream.
                    image = GenerateBase64JpegImage(Image.FromStream(ms));
                }
            }
            catch
            {
                Log.Info("GenerateBase64JpegImage", "No image retrieved for the background, taking nothing.");
                image = string.Empty;
            }

            return image;
        }

        /// <summary>
        /// Takes ownership of image and disposes it, so callers must not use it afterwards. Save
        /// and encoding errors are not caught here.
        /// </summary>
        private string GenerateBase64JpegImage(Image image)
        {
            string data;
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, ImageFormat.Jpeg);
                data = GatewayServiceLogic.GetMemoryAsBase64(ms);
            }
            image.Dispose();

            return data;
        }
    }
}
