/*
 * Lists three screen scraping types numbered from 1, so the default value 0 names no member.
 */
using System;
using System.Windows;
using SolneDor.Base;
using SolneDor.Base.Configuration;
using SolneDor.DataAccess;

#pragma warning disable 1591

namespace SolneDor.BusinessLogic.HeavyweightEntities
{
    [Serializable]
    public enum BarcoScreenScrapingType
    {
        PRO = 1,
        VNC = 2,
        SCN = 3
    }
}
