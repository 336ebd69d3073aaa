/*
 * Names every card the core game knows; blank lines split the members into runs of seven, seven,
 * five, eleven and seven, then Initiate alone, then Goon and Follower.
 */
namespace CthulhuRealmsCore
{
    public enum CardName
    {
        /// <summary>
        /// None is zero, the default of an unset CardName; the members after it take consecutive
        /// values, so inserting one shifts the numbers of all that follow.
        /// </summary>
        None,

        PnakoticFragment,
        BrainCylinder,
        TheKinginYellow,
        TheYellowSign,
        BookofEibon,
        BookofIod,
        Necronomicon,

        MiskatonicLibrary,
        CityofPnakotus,
        Ruins,
        Rlyeh,
        WhateleyFarm,
        Catacomb,
        MiskatonicHospital,


        MiskatonicUniversity,
        HighHouseintheMist,
        ArkhamSanitarium,
        KingsportHarbour,
        ArkhamCity,

        ShadowofCthulhu,
        TheYoungerWhatelyBrother,
        TheUnspeakableOne,
        Ghoul,
        Migo,
        Yithian,
        Nyarlathotep,
        TheDeepOnes,
        Ghasts,
        HuntingHorror,
        Dagon,

        MUMedicalStaff,
        Occultist,
        WilburWhateley,
        KeziahMason,
        MUMedicalStudent,
        TerribleOldMan,
        DeanHalsey,

        Initiate,


        Goon,
        Follower,
    }
}
