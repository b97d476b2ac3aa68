using System;
using System.Collections.Generic;
using System.Linq;

namespace simpleViewer
{
    class fileSplitter
    {

        private string[] entities = { "Arc", "Line", "Polyline", "Circle" };
        private string[] reducedFileString;
        private int chunkSize = 40000;
        private int chunks;
        private int totalLength;
        private List<string>[] chunkedEntities;


        //constructor
        public fileSplitter(string[] str)
        {
            this.reducedFileString = str;
            this.totalLength = str.Length;
            // A slot for each 95% of a chunk, the shortest a cut leaves, and two extra for the final
            // partial chunk; e.g. 100,000 lines gives 4 slots.
            this.chunks = str.Length / (int)(0.95 * this.chunkSize) + 2;
            this.chunkedEntities = new List<string>[this.chunks];
            // Files shorter than one chunk are not split, and every slot in the returned array
            // stays null.
            if (this.totalLength < this.chunkSize)
            {
                Console.WriteLine("returning...");
                return;
            }
            else this.split();
        }
        public List<string>[] returnList()
        {
            return this.chunkedEntities;
        }

        public void split()
        {
            //lowerLimit is where we look fot the entity
            var lowerLimit = (int)(0.95 * this.chunkSize);
            // Never read; only lowerLimit decides where a cut may start.
            var upperLimit = (int)(0.99 * this.chunkSize);

            //ch is the chunk index element
            int ch;
            int count = 0;

            //i is the iteration
            int i = 0;

            //the location of where the take skip must start
            int jump = 0;

            var offset = 0;

            for (int j = 0; j < this.chunks; j++)
            {
                for (; i < this.chunkSize; i++)
                {

                    // Maps the position in this chunk to a file line; offset carries back the
                    // lines left short by earlier cuts.
                    ch = i + this.chunkSize * j - offset;
                    if (i == 0) count = ch;
                    //this checks if the end of the file is reached and performs the last action and returns
                    if (ch >= this.totalLength)
                    {
                        this.chunkedEntities[j] = this.reducedFileString.Skip(count).Take(this.totalLength - 1).ToList<string>();
                        return;
                    }
                    // Cuts only after 95% of a chunk, at a line containing a shape name, or at the
                    // chunk's last line when there is none; Contains is case-sensitive and also
                    // matches text like "Polyline" for "Line".
                    if (i > lowerLimit && ch < this.totalLength && this.entities.Any(this.reducedFileString[ch].Contains)
                        || i == this.chunkSize - 1)
                    {
                        this.chunkedEntities[j] = this.reducedFileString.Skip(count).Take(i).ToList<string>();
                        // Adds the lines not taken, so the next chunk starts at the shape line
                        // itself.
                        offset = offset + (this.chunkSize - i);
                        Console.WriteLine(this.reducedFileString[ch] + " *************************************");
                        break;
                    }
                }
                i = 0;
                jump = jump + 2;
            }
        }
    }
}
