/*
 * Picks the Importer for a media type; the video importer names each copy by asking Folders for
 * the next import video path, and Importer asks again while that path already exists.
 */
using System;
using Calvirel.BrabeLor.Utils;

namespace Calvirel.BrabeLor.BLL
{
    public static class ImporterFactory
    {
        public static Importer Create(Importer.MediaType type)
        {
            switch (type)
            {
                case Importer.MediaType.Video:
                    return new VideoImporter();
                default:
                    // Reached only for a value outside the enum, since Video is its one member.
                    throw new ArgumentException("ImporterFactory: Unknown media type.");
            }
        }

        /// <summary>
        /// Videos go into the Records folder beside the recorded clips.
        /// </summary>
        private class VideoImporter : Importer
        {
            protected override string GetNextTargetFile(string sourceFile)
            {
                return Folders.GetNextImportVideoFile();
            }
        }
    }
}
