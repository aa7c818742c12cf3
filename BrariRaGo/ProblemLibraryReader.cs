/*
 * Reads a problem index from a content stream. The stream holds a count, then for each entry a
 * path, a rank and a list of type bytes, and each byte is mapped to its label in
 * Defines.ProblemType. The finished array goes to ProblemLibrary, whose constructor sorts it by
 * rank.
 */
using Microsoft.Xna.Framework.Content;

namespace BrariRa.Go
{
    public class ProblemLibraryReader : ContentTypeReader<ProblemLibrary>
    {
        protected override ProblemLibrary Read(ContentReader input, ProblemLibrary existingInstance)
        {
            ProblemFacade[] problemList = new ProblemFacade[input.ReadInt32()];
            for (int i = 0; i < problemList.Length; i++)
            {
                string path = input.ReadString();
                int approximateRank = input.ReadInt32();
                string[] types = new string[input.ReadInt32()];
                for (int j = 0; j < types.Length; j++)
                {
                    types[j] = Defines.ProblemType[input.ReadByte()];
                }

                problemList[i] = new ProblemFacade(path, approximateRank, types);
            }

            return new ProblemLibrary(problemList);
        }
    }
}
