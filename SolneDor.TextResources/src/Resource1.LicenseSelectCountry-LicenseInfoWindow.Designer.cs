namespace SolneDor.TextResources {
    /// <summary>
    ///   Stark typitsierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert.
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class Resource1 {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Libyan Arab Jamahiriya ähnelt.
        /// </summary>
        public static string License_SelectCountry_LibyanArabJamahiriya {
            get {
                return ResourceManager.GetString("License_SelectCountry_LibyanArabJamahiriya", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Liechtenstein ähnelt.
        /// </summary>
        public static string License_SelectCountry_Liechtenstein {
            get {
                return ResourceManager.GetString("License_SelectCountry_Liechtenstein", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lithuania ähnelt.
        /// </summary>
        public static string License_SelectCountry_Lithuania {
            get {
                return ResourceManager.GetString("License_SelectCountry_Lithuania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Luxembourg ähnelt.
        /// </summary>
        public static string License_SelectCountry_Luxembourg {
            get {
                return ResourceManager.GetString("License_SelectCountry_Luxembourg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Macao ähnelt.
        /// </summary>
        public static string License_SelectCountry_Macao {
            get {
                return ResourceManager.GetString("License_SelectCountry_Macao", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Macedonia, The Former Yugoslav Republic of ähnelt.
        /// </summary>
        public static string License_SelectCountry_MacedoniaContent_TheFormerYugoslavRepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_MacedoniaContent_TheFormerYugoslavRepublicOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Madagascar ähnelt.
        /// </summary>
        public static string License_SelectCountry_Madagascar {
            get {
                return ResourceManager.GetString("License_SelectCountry_Madagascar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Malawi ähnelt.
        /// </summary>
        public static string License_SelectCountry_Malawi {
            get {
                return ResourceManager.GetString("License_SelectCountry_Malawi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Malaysia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Malaysia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Malaysia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Maldives ähnelt.
        /// </summary>
        public static string License_SelectCountry_Maldives {
            get {
                return ResourceManager.GetString("License_SelectCountry_Maldives", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mali ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mali {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mali", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Malta ähnelt.
        /// </summary>
        public static string License_SelectCountry_Malta {
            get {
                return ResourceManager.GetString("License_SelectCountry_Malta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Marshall Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_MarshallIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_MarshallIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Martinique ähnelt.
        /// </summary>
        public static string License_SelectCountry_Martinique {
            get {
                return ResourceManager.GetString("License_SelectCountry_Martinique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mauritania ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mauritania {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mauritania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mauritius ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mauritius {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mauritius", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mayotte ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mayotte {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mayotte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mexico ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mexico {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mexico", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Micronesia, Federated States of ähnelt.
        /// </summary>
        public static string License_SelectCountry_MicronesiaContent_FederatedStatesOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_MicronesiaContent_FederatedStatesOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Moldova, Republic of ähnelt.
        /// </summary>
        public static string License_SelectCountry_MoldovaContent_RepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_MoldovaContent_RepublicOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Monaco ähnelt.
        /// </summary>
        public static string License_SelectCountry_Monaco {
            get {
                return ResourceManager.GetString("License_SelectCountry_Monaco", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mongolia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mongolia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mongolia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Montenegro ähnelt.
        /// </summary>
        public static string License_SelectCountry_Montenegro {
            get {
                return ResourceManager.GetString("License_SelectCountry_Montenegro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Montserrat ähnelt.
        /// </summary>
        public static string License_SelectCountry_Montserrat {
            get {
                return ResourceManager.GetString("License_SelectCountry_Montserrat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Morocco ähnelt.
        /// </summary>
        public static string License_SelectCountry_Morocco {
            get {
                return ResourceManager.GetString("License_SelectCountry_Morocco", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mozambique ähnelt.
        /// </summary>
        public static string License_SelectCountry_Mozambique {
            get {
                return ResourceManager.GetString("License_SelectCountry_Mozambique", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Myanmar ähnelt.
        /// </summary>
        public static string License_SelectCountry_Myanmar {
            get {
                return ResourceManager.GetString("License_SelectCountry_Myanmar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Namibia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Namibia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Namibia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nauru ähnelt.
        /// </summary>
        public static string License_SelectCountry_Nauru {
            get {
                return ResourceManager.GetString("License_SelectCountry_Nauru", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nepal ähnelt.
        /// </summary>
        public static string License_SelectCountry_Nepal {
            get {
                return ResourceManager.GetString("License_SelectCountry_Nepal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Netherlands ähnelt.
        /// </summary>
        public static string License_SelectCountry_Netherlands {
            get {
                return ResourceManager.GetString("License_SelectCountry_Netherlands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Netherlands Antilles ähnelt.
        /// </summary>
        public static string License_SelectCountry_NetherlandsAntilles {
            get {
                return ResourceManager.GetString("License_SelectCountry_NetherlandsAntilles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Caledonia ähnelt.
        /// </summary>
        public static string License_SelectCountry_NewCaledonia {
            get {
                return ResourceManager.GetString("License_SelectCountry_NewCaledonia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New Zealand ähnelt.
        /// </summary>
        public static string License_SelectCountry_NewZealand {
            get {
                return ResourceManager.GetString("License_SelectCountry_NewZealand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nicaragua ähnelt.
        /// </summary>
        public static string License_SelectCountry_Nicaragua {
            get {
                return ResourceManager.GetString("License_SelectCountry_Nicaragua", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Niger ähnelt.
        /// </summary>
        public static string License_SelectCountry_Niger {
            get {
                return ResourceManager.GetString("License_SelectCountry_Niger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nigeria ähnelt.
        /// </summary>
        public static string License_SelectCountry_Nigeria {
            get {
                return ResourceManager.GetString("License_SelectCountry_Nigeria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Niue ähnelt.
        /// </summary>
        public static string License_SelectCountry_Niue {
            get {
                return ResourceManager.GetString("License_SelectCountry_Niue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Norfolk Island ähnelt.
        /// </summary>
        public static string License_SelectCountry_NorfolkIsland {
            get {
                return ResourceManager.GetString("License_SelectCountry_NorfolkIsland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Northern Mariana Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_NorthernMarianaIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_NorthernMarianaIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Norway ähnelt.
        /// </summary>
        public static string License_SelectCountry_Norway {
            get {
                return ResourceManager.GetString("License_SelectCountry_Norway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Oman ähnelt.
        /// </summary>
        public static string License_SelectCountry_Oman {
            get {
                return ResourceManager.GetString("License_SelectCountry_Oman", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pakistan ähnelt.
        /// </summary>
        public static string License_SelectCountry_Pakistan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Pakistan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Palau ähnelt.
        /// </summary>
        public static string License_SelectCountry_Palau {
            get {
                return ResourceManager.GetString("License_SelectCountry_Palau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Palestinian Territory, Occupied ähnelt.
        /// </summary>
        public static string License_SelectCountry_PalestinianTerritoryContent_Occupied {
            get {
                return ResourceManager.GetString("License_SelectCountry_PalestinianTerritoryContent_Occupied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Panama ähnelt.
        /// </summary>
        public static string License_SelectCountry_Panama {
            get {
                return ResourceManager.GetString("License_SelectCountry_Panama", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Papua New Guinea ähnelt.
        /// </summary>
        public static string License_SelectCountry_PapuaNewGuinea {
            get {
                return ResourceManager.GetString("License_SelectCountry_PapuaNewGuinea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Paraguay ähnelt.
        /// </summary>
        public static string License_SelectCountry_Paraguay {
            get {
                return ResourceManager.GetString("License_SelectCountry_Paraguay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Peru ähnelt.
        /// </summary>
        public static string License_SelectCountry_Peru {
            get {
                return ResourceManager.GetString("License_SelectCountry_Peru", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Philippines ähnelt.
        /// </summary>
        public static string License_SelectCountry_Philippines {
            get {
                return ResourceManager.GetString("License_SelectCountry_Philippines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Pitcairn ähnelt.
        /// </summary>
        public static string License_SelectCountry_Pitcairn {
            get {
                return ResourceManager.GetString("License_SelectCountry_Pitcairn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Poland ähnelt.
        /// </summary>
        public static string License_SelectCountry_Poland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Poland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Portugal ähnelt.
        /// </summary>
        public static string License_SelectCountry_Portugal {
            get {
                return ResourceManager.GetString("License_SelectCountry_Portugal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Puerto Rico ähnelt.
        /// </summary>
        public static string License_SelectCountry_PuertoRico {
            get {
                return ResourceManager.GetString("License_SelectCountry_PuertoRico", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Qatar ähnelt.
        /// </summary>
        public static string License_SelectCountry_Qatar {
            get {
                return ResourceManager.GetString("License_SelectCountry_Qatar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Réunion ähnelt.
        /// </summary>
        public static string License_SelectCountry_Réunion {
            get {
                return ResourceManager.GetString("License_SelectCountry_Réunion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Romania ähnelt.
        /// </summary>
        public static string License_SelectCountry_Romania {
            get {
                return ResourceManager.GetString("License_SelectCountry_Romania", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Russian Federation ähnelt.
        /// </summary>
        public static string License_SelectCountry_RussianFederation {
            get {
                return ResourceManager.GetString("License_SelectCountry_RussianFederation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rwanda ähnelt.
        /// </summary>
        public static string License_SelectCountry_Rwanda {
            get {
                return ResourceManager.GetString("License_SelectCountry_Rwanda", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Barthélemy ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintBarthélemy {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintBarthélemy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Helena, Ascension and Tristan da Cunha ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintHelenaContent_AscensionAndTristanDaCunha {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintHelenaContent_AscensionAndTristanDaCunha", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Kitts and Nevis ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintKittsAndNevis {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintKittsAndNevis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Lucia ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintLucia {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintLucia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Martin ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintMartin {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintMartin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Pierre and Miquelon ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintPierreAndMiquelon {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintPierreAndMiquelon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saint Vincent and the Grenadines ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaintVincentAndTheGrenadines {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaintVincentAndTheGrenadines", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Samoa ähnelt.
        /// </summary>
        public static string License_SelectCountry_Samoa {
            get {
                return ResourceManager.GetString("License_SelectCountry_Samoa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die San Marino ähnelt.
        /// </summary>
        public static string License_SelectCountry_SanMarino {
            get {
                return ResourceManager.GetString("License_SelectCountry_SanMarino", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sao Tome and Principe ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaoTomeAndPrincipe {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaoTomeAndPrincipe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Saudi Arabia ähnelt.
        /// </summary>
        public static string License_SelectCountry_SaudiArabia {
            get {
                return ResourceManager.GetString("License_SelectCountry_SaudiArabia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Senegal ähnelt.
        /// </summary>
        public static string License_SelectCountry_Senegal {
            get {
                return ResourceManager.GetString("License_SelectCountry_Senegal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Serbia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Serbia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Serbia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seychelles ähnelt.
        /// </summary>
        public static string License_SelectCountry_Seychelles {
            get {
                return ResourceManager.GetString("License_SelectCountry_Seychelles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sierra Leone ähnelt.
        /// </summary>
        public static string License_SelectCountry_SierraLeone {
            get {
                return ResourceManager.GetString("License_SelectCountry_SierraLeone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Singapore ähnelt.
        /// </summary>
        public static string License_SelectCountry_Singapore {
            get {
                return ResourceManager.GetString("License_SelectCountry_Singapore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Slovakia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Slovakia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Slovakia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Slovenia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Slovenia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Slovenia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Solomon Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_SolomonIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_SolomonIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Somalia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Somalia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Somalia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die South Africa ähnelt.
        /// </summary>
        public static string License_SelectCountry_SouthAfrica {
            get {
                return ResourceManager.GetString("License_SelectCountry_SouthAfrica", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die South Georgia and the South Sandwich Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_SouthGeorgiaAndTheSouthSandwichIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_SouthGeorgiaAndTheSouthSandwichIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Spain ähnelt.
        /// </summary>
        public static string License_SelectCountry_Spain {
            get {
                return ResourceManager.GetString("License_SelectCountry_Spain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Spain ähnelt.
        /// </summary>
        public static string License_SelectCountry_Spain1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Spain1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sri Lanka ähnelt.
        /// </summary>
        public static string License_SelectCountry_SriLanka {
            get {
                return ResourceManager.GetString("License_SelectCountry_SriLanka", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sudan ähnelt.
        /// </summary>
        public static string License_SelectCountry_Sudan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Sudan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Suriname ähnelt.
        /// </summary>
        public static string License_SelectCountry_Suriname {
            get {
                return ResourceManager.GetString("License_SelectCountry_Suriname", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Svalbard and Jan Mayen ähnelt.
        /// </summary>
        public static string License_SelectCountry_SvalbardAndJanMayen {
            get {
                return ResourceManager.GetString("License_SelectCountry_SvalbardAndJanMayen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Swaziland ähnelt.
        /// </summary>
        public static string License_SelectCountry_Swaziland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Swaziland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sweden ähnelt.
        /// </summary>
        public static string License_SelectCountry_Sweden {
            get {
                return ResourceManager.GetString("License_SelectCountry_Sweden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Switzerland ähnelt.
        /// </summary>
        public static string License_SelectCountry_Switzerland {
            get {
                return ResourceManager.GetString("License_SelectCountry_Switzerland", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Switzerland ähnelt.
        /// </summary>
        public static string License_SelectCountry_Switzerland1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_Switzerland1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Syrian Arab Republic ähnelt.
        /// </summary>
        public static string License_SelectCountry_SyrianArabRepublic {
            get {
                return ResourceManager.GetString("License_SelectCountry_SyrianArabRepublic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Taiwan, Province of China ähnelt.
        /// </summary>
        public static string License_SelectCountry_TaiwanContent_ProvinceOfChina {
            get {
                return ResourceManager.GetString("License_SelectCountry_TaiwanContent_ProvinceOfChina", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tajikistan ähnelt.
        /// </summary>
        public static string License_SelectCountry_Tajikistan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Tajikistan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tanzania, United Republic of ähnelt.
        /// </summary>
        public static string License_SelectCountry_TanzaniaContent_UnitedRepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_TanzaniaContent_UnitedRepublicOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Thailand ähnelt.
        /// </summary>
        public static string License_SelectCountry_Thailand {
            get {
                return ResourceManager.GetString("License_SelectCountry_Thailand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Timor-Leste ähnelt.
        /// </summary>
        public static string License_SelectCountry_Timor_Leste {
            get {
                return ResourceManager.GetString("License_SelectCountry_Timor_Leste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Togo ähnelt.
        /// </summary>
        public static string License_SelectCountry_Togo {
            get {
                return ResourceManager.GetString("License_SelectCountry_Togo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tokelau ähnelt.
        /// </summary>
        public static string License_SelectCountry_Tokelau {
            get {
                return ResourceManager.GetString("License_SelectCountry_Tokelau", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tonga ähnelt.
        /// </summary>
        public static string License_SelectCountry_Tonga {
            get {
                return ResourceManager.GetString("License_SelectCountry_Tonga", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Trinidad and Tobago ähnelt.
        /// </summary>
        public static string License_SelectCountry_TrinidadAndTobago {
            get {
                return ResourceManager.GetString("License_SelectCountry_TrinidadAndTobago", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tunisia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Tunisia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Tunisia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Turkey ähnelt.
        /// </summary>
        public static string License_SelectCountry_Turkey {
            get {
                return ResourceManager.GetString("License_SelectCountry_Turkey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Turkmenistan ähnelt.
        /// </summary>
        public static string License_SelectCountry_Turkmenistan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Turkmenistan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Turks and Caicos Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_TurksAndCaicosIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_TurksAndCaicosIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Tuvalu ähnelt.
        /// </summary>
        public static string License_SelectCountry_Tuvalu {
            get {
                return ResourceManager.GetString("License_SelectCountry_Tuvalu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uganda ähnelt.
        /// </summary>
        public static string License_SelectCountry_Uganda {
            get {
                return ResourceManager.GetString("License_SelectCountry_Uganda", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ukraine ähnelt.
        /// </summary>
        public static string License_SelectCountry_Ukraine {
            get {
                return ResourceManager.GetString("License_SelectCountry_Ukraine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United Arab Emirates ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedArabEmirates {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedArabEmirates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United Kingdom ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedKingdom {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedKingdom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United Kingdom ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedKingdom1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedKingdom1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United States ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedStates {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedStates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United States ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedStates1 {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedStates1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die United States Minor Outlying Islands ähnelt.
        /// </summary>
        public static string License_SelectCountry_UnitedStatesMinorOutlyingIslands {
            get {
                return ResourceManager.GetString("License_SelectCountry_UnitedStatesMinorOutlyingIslands", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uruguay ähnelt.
        /// </summary>
        public static string License_SelectCountry_Uruguay {
            get {
                return ResourceManager.GetString("License_SelectCountry_Uruguay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Uzbekistan ähnelt.
        /// </summary>
        public static string License_SelectCountry_Uzbekistan {
            get {
                return ResourceManager.GetString("License_SelectCountry_Uzbekistan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vanuatu ähnelt.
        /// </summary>
        public static string License_SelectCountry_Vanuatu {
            get {
                return ResourceManager.GetString("License_SelectCountry_Vanuatu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Vatican City State ähnelt.
        /// </summary>
        public static string License_SelectCountry_VaticanCityState {
            get {
                return ResourceManager.GetString("License_SelectCountry_VaticanCityState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Venezuela, Bolivarian Republic of ähnelt.
        /// </summary>
        public static string License_SelectCountry_VenezuelaContent_BolivarianRepublicOf {
            get {
                return ResourceManager.GetString("License_SelectCountry_VenezuelaContent_BolivarianRepublicOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Viet Nam ähnelt.
        /// </summary>
        public static string License_SelectCountry_VietNam {
            get {
                return ResourceManager.GetString("License_SelectCountry_VietNam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Virgin Islands, British ähnelt.
        /// </summary>
        public static string License_SelectCountry_VirginIslandsContent_British {
            get {
                return ResourceManager.GetString("License_SelectCountry_VirginIslandsContent_British", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Virgin Islands, U.S. ähnelt.
        /// </summary>
        public static string License_SelectCountry_VirginIslandsContent_US {
            get {
                return ResourceManager.GetString("License_SelectCountry_VirginIslandsContent_US", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wallis and Futuna ähnelt.
        /// </summary>
        public static string License_SelectCountry_WallisAndFutuna {
            get {
                return ResourceManager.GetString("License_SelectCountry_WallisAndFutuna", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Western Sahara ähnelt.
        /// </summary>
        public static string License_SelectCountry_WesternSahara {
            get {
                return ResourceManager.GetString("License_SelectCountry_WesternSahara", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Yemen ähnelt.
        /// </summary>
        public static string License_SelectCountry_Yemen {
            get {
                return ResourceManager.GetString("License_SelectCountry_Yemen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zambia ähnelt.
        /// </summary>
        public static string License_SelectCountry_Zambia {
            get {
                return ResourceManager.GetString("License_SelectCountry_Zambia", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zimbabwe ähnelt.
        /// </summary>
        public static string License_SelectCountry_Zimbabwe {
            get {
                return ResourceManager.GetString("License_SelectCountry_Zimbabwe", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die All Countries ähnelt.
        /// </summary>
        public static string License_SelectCountryAllCountries {
            get {
                return ResourceManager.GetString("License_SelectCountryAllCountries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Common Choices ähnelt.
        /// </summary>
        public static string License_SelectCountryCommonChoices {
            get {
                return ResourceManager.GetString("License_SelectCountryCommonChoices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Request License change ähnelt.
        /// </summary>
        public static string License_Title {
            get {
                return ResourceManager.GetString("License_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers Address before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoAddress {
            get {
                return ResourceManager.GetString("License_Validation_NoAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers City before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoCity {
            get {
                return ResourceManager.GetString("License_Validation_NoCity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a Country before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoCountry {
            get {
                return ResourceManager.GetString("License_Validation_NoCountry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers E-Mail before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoEMail {
            get {
                return ResourceManager.GetString("License_Validation_NoEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers Installation number before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoINR {
            get {
                return ResourceManager.GetString("License_Validation_NoINR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers Name before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoName {
            get {
                return ResourceManager.GetString("License_Validation_NoName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers telephone number before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoPhone {
            get {
                return ResourceManager.GetString("License_Validation_NoPhone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter the Customers zipcode before sending the license request ähnelt.
        /// </summary>
        public static string License_Validation_NoZip {
            get {
                return ResourceManager.GetString("License_Validation_NoZip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed to send the license request ähnelt.
        /// </summary>
        public static string LicenseChangeNotification_Failed {
            get {
                return ResourceManager.GetString("LicenseChangeNotification_Failed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The license request was send successfull ähnelt.
        /// </summary>
        public static string LicenseChangeNotification_Success {
            get {
                return ResourceManager.GetString("LicenseChangeNotification_Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Request License change ähnelt.
        /// </summary>
        public static string LicenseChangeNotification_Title {
            get {
                return ResourceManager.GetString("LicenseChangeNotification_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Access Control ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AccessControl {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AccessControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Active Directory ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AD {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Advanced Map Items ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AdvancedMapItems {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AdvancedMapItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Alarm Control Room ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AlarmControlRoom {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AlarmControlRoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Analytics-Server (3D) ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AnalyticsServer3D {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AnalyticsServer3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Authorized Workstation ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_AuthorizedWorkstation {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_AuthorizedWorkstation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bandwith Optimized Playback ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BandwithOptimizedPlayback {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BandwithOptimizedPlayback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Body-worn Channels ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BodyWornChannels {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BodyWornChannels", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Burglar Alarm Systems ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BurglarAlarmSystems {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BurglarAlarmSystems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Connector Count ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIConnectorCount {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIConnectorCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Dashboard Count ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIDashboardCount {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIDashboardCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Dynamic Navigation ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIDynamicNavigation {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIDynamicNavigation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Interface Module ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIInterfaceModule {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIInterfaceModule", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Parcel Tracking Navigation ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIParcelTrackingNavigation {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIParcelTrackingNavigation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Server ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIServer {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die BVI Today&apos;s Visualization Count ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_BVIVisualizationCount {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_BVIVisualizationCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cameras ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Cameras {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Cameras", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Camera sharing and video streaming restriction ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_CameraSharingAndVideoRestriction {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_CameraSharingAndVideoRestriction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click2Mask ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Click2Mask {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Click2Mask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click2Track ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Click2Track {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Click2Track", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ComplexAS ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_ComplexAS {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_ComplexAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Concurrent Users ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_ConcurrentUsers {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_ConcurrentUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Display Agent ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_DisplayAgent {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_DisplayAgent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Edge-Storage ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_EdgeStorage {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_EdgeStorage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Event Interface ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_EventInterface {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_EventInterface", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Event Interface Access Control ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_EventInterfaceAccessControl {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_EventInterfaceAccessControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Expiration Date ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_ExpirationDate {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_ExpirationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Features ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Features {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Features", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Generation Date ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_GenerationDate {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_GenerationDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Installation Number ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_InstallationNumber {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_InstallationNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Intercom ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Intercom {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Intercom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die I/O Devices ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_IODevices {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_IODevices", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lane Controller ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Lanes {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Lanes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Lane Controller (SAI) ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_LanesOverSAI {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_LanesOverSAI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Licensee ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Licensee {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Licensee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Logical Grouping ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_LogicalGrouping {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_LogicalGrouping", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Manufacturer ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Manufacturer {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Manufacturer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Map ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Map {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Map", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mirrored Recording Servers ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MirroredRecordingServers {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MirroredRecordingServers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modules ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_Modules {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_Modules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Motion Detection ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MotionDetection {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MotionDetection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Motion Scrambling ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MotionScrambling {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MotionScrambling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Multi Installation Login ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MultiInstallationLogin {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MultiInstallationLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Multilevel Administration ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MultilevelAdministration {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MultilevelAdministration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Multimedia Application Gateway ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_MultimediaApplicationGateway {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_MultimediaApplicationGateway", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OPC ähnelt.
        /// </summary>
        public static string LicenseInfoWindow_OPC {
            get {
                return ResourceManager.GetString("LicenseInfoWindow_OPC", resourceCulture);
            }
        }
    }
}
