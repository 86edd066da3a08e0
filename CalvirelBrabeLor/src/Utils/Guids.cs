/*
 * Keeps fixed identifiers for the effect system: two private core class IDs held as Guid values,
 * and public string constants in braced form for individual transitions and graphics. Any of the
 * string constants can be turned into a Guid with new Guid(string). The two functions map a
 * requested identifier to a core class ID. GetTransitionGuid returns CLSID_TransitionCore whatever
 * it is given, and GetEffectGuid returns CLSID_EffectCore whatever it is given.
 */
using System;
using System.Runtime.InteropServices;

namespace Calvirel.BrabeLor.Utils
{
    /// <summary>
    /// Definition of Transition GUID
    /// </summary>
    public class Guids
    {
        // core GUID
        private static readonly Guid CLSID_EffectCore = 
            new Guid("{87516168-A623-4ac8-A2ED-2AEAD1849E64}");
        /// <summary>
        /// The core class IDs are private, so outside code reaches them only through the two
        /// functions below.
        /// </summary>
        private static readonly Guid CLSID_TransitionCore = 
            new Guid("{F56C1B2A-2220-495e-9281-7AD0C5696609}");
        // Transitions
        public const string TransitionGuid_PoodleCross = "{E6930BEB-4D8A-4015-B112-15675967A970}";
        /// <summary>
        /// Transition identifiers are stored as const strings, so they can be used where C#
        /// requires constants, such as switch case labels and attribute arguments.
        /// </summary>
        public const string TransitionGuid_RalvovikLogo = "{DD65F12A-AD03-4c00-9BB1-AE150D4001B7}";
        public const string TransitionGuid_Flowers = "{FB1BE7C7-1F8D-40b8-A19E-030039C0EED0}";
        public const string TransitionGuid_Star = "{40183852-684F-4c72-B975-10BA6935289E}";
        public const string TransitionGuid_ShoeShower = "{1F59794D-1F0F-46d6-803C-2BF832B87C58}";
        public const string TransitionGuid_RecocoCurly = "{05E045C8-A6FB-4991-A8E6-B6292C0A4188}";
        public const string TransitionGuid_Bubbles = "{5A7C6153-DBCC-4b2e-BB39-9E2BD8A33891}";
        public const string TransitionGuid_LogoText = "{D533F763-C976-4288-A43E-1855575FBD23}";
        public const string TransitionGuid_PerfumeCloud = "{ADFB38AA-E153-4f3b-B388-0A8A64F803E8}";
        public const string TransitionGuid_KissStorm = "{9385BC56-2760-4b6f-AB44-7BCF3086D320}";
        public const string TransitionGuid_ExpandingHeart = "{8FAB2DD8-6B79-4447-AD64-2C7C0407E282}";
        public const string TransitionGuid_TVWipe = "{7B637FB6-91FE-43eb-90B0-54A75EFC10E2}";

        // Graphics
        public const string GraphicGuid_TextType = "{B99DC897-9315-471c-85BB-1A5A242FB2EA}";
        /// <summary>
        /// Graphic identifiers use the same braced string form as the transition ones.
        /// </summary>
        public const string GraphicGuid_WordBubble = "{FD926BFE-1A14-4382-9947-B96908E6A08E}";
        public const string GraphicGuid_ThoughtBubble = "{AF85AF7B-6161-405c-8C06-9C3A9B20A2E3}";
        public const string GraphicGuid_PowBurst = "{67354FF2-18C5-4aa6-90EC-FA33CA35BD8B}";
        public const string GraphicGuid_HeartAndArrow = "{1EF1D2ED-28C9-4eba-8C90-3A22329ACDCC}";
        public const string GraphicGuid_Lipstick = "{712A5153-7366-4489-B1E7-98DBE29F30AA}";
        public const string GraphicGuid_ZipCloud = "{F3C928C2-261D-4f95-8FA8-C04A0E1D8425}";
        public const string GraphicGuid_RalvovikSilohead = "{331D1E37-5A93-4a8d-A026-D223F7C9F007}";
        public const string GraphicGuid_RalvovikLogo = "{C9FC55EA-4B62-4a2d-828F-AAE88AD0267A}";

        public const string GraphicGuid_BlingFrame = "{4ED50826-8EDC-4c75-BB94-0E55410F5B6F}";
        public const string GraphicGuid_RecocoFrame = "{222761F3-B3EC-4e3e-9296-CDDF86499214}";
        public const string GraphicGuid_IllustratedRalvovik = "{C8402930-6766-41fc-BCFE-AF8F601E765E}";     

        #region GUID functions
        public static Guid GetEffectGuid(Guid guid)
        {
            Guid clsid = CLSID_EffectCore;
            if (guid == Guid.Empty)
            {
                return clsid;
            }
            return clsid;
        }
        public static Guid GetTransitionGuid(Guid guid)
        {
            return CLSID_TransitionCore;
        }

        #endregion
    }
}
