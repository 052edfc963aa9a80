/*
 * Checks which file a document picks as its working file and whether the document counts as
 * supported, building its files from compact "mime:status" strings.
 */
using System.Linq;
using Model.Enums;
using Model.JobRelease;
using Xunit;

namespace Libraries.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// files: "mime:status" entries whose ids are 1, 2, ...; expected: the working file's id, 0 for none.
        /// </summary>
        [Theory]
        [InlineData("image/png:RDY,application/pdf:PRC,image/gif:RDY", 2)]
        [InlineData("application/pdf:FLT,image/gif:INV,image/jpeg:RDY,image/bmp:PRC", 3)]
        [InlineData("application/msword:RDY,image/PNG:RDY,application/pdf:None", 0)]
        [InlineData(null, 0)]
        public void WorkingFile_PrefersPdfAmongReadyFiles(string files, long expected)
        {
            // Ids follow position from 1, so in the first case application/pdf, the second entry,
            // gets id 2. A null string leaves Files null, not empty.
            var doc = new DocumentModel
            {
                Files = files?.Split(',').Select((f, i) => new FileModel
                {
                    Id = i + 1,
                    Mime = f.Split(':')[0],
                    Status = (FileStatusEnum)System.Enum.Parse(typeof(FileStatusEnum), f.Split(':')[1])
                }).ToList()
            };

            // A missing working file counts as id 0, and IsSupported must be true exactly when a
            // file was picked.
            Assert.Equal(expected, doc.WorkingFile?.Id ?? 0);
            Assert.Equal(expected != 0, doc.IsSupported);
        }
    }
}
