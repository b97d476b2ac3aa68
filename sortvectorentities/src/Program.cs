/*
 * Reads line segments as comma-separated text through MMF, joins segments that share end points
 * into polylines, and writes the joined text back through MMF. Main connects again and again to a
 * named pipe as a client and reads a command from each connection. For "sort N" it runs
 * sortEntities on N characters of data, then reconnects and answers " datacreated"; for "quit" it
 * answers " quitting"; either one ends the program. sortEntities sends the tokens through
 * sortLines, which parses the line records, chains them with orderLineSegments and turns the
 * chains into "Polyline"-led coordinate tokens; simplifyPolylines then removes repeated points and
 * joins neighbouring polylines that meet. The static extent fields are shared state that sortLines
 * resets and computeExtents widens.
 */
using RBush;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.Pipes;
using System.Globalization;
using System.Threading;

namespace sortvectorentities
{
    partial class Program
    {
        private int count = 0;

        private static bool firstInstance = false;
        static void Main(string[] args)
        {

            string pipeName = "__vector_sort_pipe";
            // The numbers in mmap.dat are written with a point whatever the user's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Main only connects as a client, so the other side must create the server end of a
            // pipe with this name; the name is also written to namedpipe.dat and printed.
            File.WriteAllText("namedpipe.dat", pipeName);
            string message = "";
            Console.WriteLine(pipeName);
            while (true)
            {
                var pipeClient =
               new NamedPipeClientStream(pipeName);

                Console.WriteLine("waiting to connect...");
                // Connect has no timeout, so it blocks until a server with this pipe name is
                // available.
                pipeClient.Connect();

                Console.WriteLine("connected");
                byte[] buffer = new byte[1024];

                // A read of 0 bytes means the other end has finished writing. Each read replaces
                // message, so only the text of the last read is tested below. The 1024-byte buffer
                // holds 512 UTF-16 characters.
                while (true)
                {
                    int bytesRead = pipeClient.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0) break;
                    message = Encoding.Unicode.GetString(buffer, 0, bytesRead);
                }

                // quit is tested first, so a message that contains both words ends the program
                // without sorting.
                if(message.Contains("quit"))
                {
                    pipeClient.Close();
                    // The reply goes over a new connection because the read loop only stops after
                    // the other end has finished. The byte count is 9 characters times 2, which
                    // matches the UTF-16 bytes from GetBytes.
                    pipeClient = new NamedPipeClientStream(pipeName);
                    pipeClient.Connect();
                    pipeClient.Write(Encoding.Unicode.GetBytes(" quitting"), 0, " quitting".Length * sizeof(char));
                    pipeClient.Close();
                    break;
                }
                if(message.Contains("sort"))
                {
                    var fields = message.Split(' ');
                    // The command is expected as "sort N". N is the data length passed to
                    // sortEntities, and a leading space would shift it out of fields[1].
                    int dataSize = int.Parse(fields[1]);

                    sortEntities(dataSize);
                    pipeClient = new NamedPipeClientStream(pipeName);
                    pipeClient.Connect();

                    // A failed write is ignored. The stream is still closed, and the break below
                    // ends the program either way.
                    try
                    {
                        pipeClient.Write(Encoding.Unicode.GetBytes(" datacreated"), 0,
                        " datacreated".Length * sizeof(char));
                    }
                    catch
                    {
                    }
                    finally
                    {
                        pipeClient.Close();
                    }
                    break;
                }
                // A message with neither command closes this connection, and the loop waits for
                // the next one.
                pipeClient.Close();
            }
        }

        /// <summary>
        /// The maxima start at float.MinValue and the minima at float.MaxValue, so the first point
        /// that is compared sets both bounds.
        /// </summary>
        private static float MAXX = float.MinValue, MINX = float.MaxValue, MAXY = float.MinValue, MINY = float.MaxValue;

        public struct line
        {
            public line(float x, float y, float x2, float y2)
            {
                X1 = x;
                Y1 = y;
                X2 = x2;
                Y2 = y2;
            }
            public float X1 { get; set; }
            public float Y1 { get; set; }
            public float X2 { get; set; }
            public float Y2 { get; set; }
            public static bool operator !=(line lhs, line rhs)
            {

                return !(lhs == rhs);
            }
            /// <summary>
            /// Returns true when the start of lhs equals the end of rhs, not when all four
            /// coordinates match, so a == b does not imply b == a. orderLineSegments uses != to
            /// decide whether a segment must be reversed.
            /// </summary>
            public static bool operator ==(line lhs, line rhs)
            {
                if (lhs.X1 == rhs.X2 && lhs.Y1 == rhs.Y2) return true;
                return false;
            }
        }
        private static void sortEntities(int dataSize)
        {
            MMF mmf = new MMF();
            // The text is "<dataSize> <data>" after BinaryWriter's length prefix, a byte for each 7
            // bits of the byte count, which can read as any character, a space too. So the bytes
            // to read come from dataSize, and the data starts after "<dataSize> ", e.g. "4096 ..."
            // reads 2 + 5 + 4096.
            string msize = dataSize + " ";
            int sizeLen = msize.Length;
            for (int byteCount = sizeLen + dataSize; byteCount > 0; byteCount >>= 7)
                sizeLen++;
            string text = mmf.readMMF(dataSize + sizeLen);
            StringBuilder sb = new StringBuilder(text.Substring(text.IndexOf(msize) + msize.Length));
            // Doubled commas are collapsed so the split gives no empty tokens between them.
            // Replace works left to right without overlap, so a run of three commas still leaves
            // two.
            sb = sb.Replace(",,", ",");
            var tokens = sb.ToString().Split(',');

            var chained = sortLines(ref tokens);
            string[] t = simplifyPolylines(chained);
            for (int z = 0; z < t.Length - 2; z++)
            {
                // A marker with a single point before the next marker or the end goes with it.
                if (t[z] == "Polyline")
                    if (z + 3 == t.Length || t[z + 3] == "Polyline")
                    {
                        t[z] = "";
                        t[z + 1] = "";
                        t[z + 2] = "";
                    }
            }
            // Removes the tokens blanked above and any empty tokens that are left.
            t = t.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
            var output = new StringBuilder(t.Length);
            for (int z = 0; z < t.Length; z++)
            {
                    // Every token gets a comma after it, the last one too.
                    output.Append(t[z] + ",");
            }
            for (int z = 0; z < output.Length; z++)
            {
                // z-- checks again the character that moves into position z after a removal.
                if (char.IsWhiteSpace(output[z]))
                {
                    output.Remove(z, 1);
                    z--;
                }
            }
            output.Insert(0, " ");
            // The length is taken after the space is inserted, so it counts the space but not its
            // own digits. For example, "Polyline,1,2,3,4," is 17 characters and becomes "18
            // Polyline,1,2,3,4,".
            output.Insert(0, output.Length);
            mmf.writeMMF(output);
        

        }

        /// <summary>
        /// Widens the shared bounding box with both end points of the segment.
        /// </summary>
        public static void computeExtents(ref line ln)
        {
            if (MAXX < ln.X1)
                MAXX = ln.X1;
            if (MAXX < ln.X2)
                MAXX = ln.X2;
            if (MINX > ln.X1)
                MINX = ln.X1;
            if (MINX > ln.X2)
                MINX = ln.X2;
            if (MAXY < ln.Y1)
                MAXY = ln.Y1;
            if (MAXY < ln.Y2)
                MAXY = ln.Y2;
            if (MINY > ln.Y1)
                MINY = ln.Y1;
            if (MINY > ln.Y2)
                MINY = ln.Y2;
        }
        public class tddclass
        {
            IntPtr handle;
            public tddclass(IntPtr Handle)
            {
                handle = Handle;
            }
        }

        public static string[] sortLines(ref string[] entities)
         {
            int loc = 0;
            // The extents are reset so each call starts from an empty box.
            MAXX = float.MinValue; MINX = float.MaxValue; MAXY = float.MinValue; MINY = float.MaxValue;

            // Records get the keys 0, 1, 2 in input order, and orderLineSegments starts its chains
            // in that order.
            SortedList<int, line> geom = new SortedList<int, line>();
            int entS = entities.Length - 1;
            int g = 0;
            loc = 0;
            Console.WriteLine(entS);
            // The loop stops before the last token. Every token after a tag must exist and parse
            // as a number.
            while (loc < entS)
            {
                // A record is a tag followed by X1, Y1, X2, Y2. Its tokens are blanked so they are
                // not copied again with the leftover entities below. Together with loc++ the
                // cursor moves five tokens, to the next record's tag.
                if (entities[loc].Contains("Line"))
                {
                    // Contains matches substrings, so a tag such as Polyline also starts a record.
                    line ln = new line(0, 0, 0, 0);
                    ln.X1 = float.Parse(entities[loc + 1]);
                    ln.Y1 = float.Parse(entities[loc + 2]);
                    ln.X2 = float.Parse(entities[loc + 3]);
                    ln.Y2 = float.Parse(entities[loc + 4]);
                    Console.WriteLine(ln.X1.ToString() + " " + ln.Y1.ToString());
                    entities[loc] = string.Empty;
                    entities[loc+1] = string.Empty;
                    entities[loc + 2] = string.Empty;
                    entities[loc + 3] = string.Empty;
                    entities[loc + 4] = string.Empty;
                    computeExtents(ref ln);
                    geom.Add(g, ln);
                    
                    loc += 4;
                    
                    g++;
                }
                loc++;
            }
            var chains = orderLineSegments(geom);

            var chainTokens = linesToTokens(chains);

            // The chain tokens come first, then the tokens that were not part of a record, in
            // their original order.
            var result = new string[chainTokens.Length + entities.Length];
            chainTokens.CopyTo(result, 0);
            entities.CopyTo(result, chainTokens.Length);
            // A marker is removed here only when it is the very last token of the combined array.
            if(result[result.Length-1] == "Polyline")
            {
                result[result.Length - 1] = string.Empty;
            }
            result = result.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            return result;
        }

        /// <summary>
        /// First pass, using indices into the unchanged array: inside a polyline, a point equal to
        /// the last kept point is marked for deletion. At each marker after the first, the marker
        /// is deleted when the polylines on either side meet; where needed the first segment after
        /// it, and maybe the last one before it, is reversed so they meet end to start. The marked
        /// tokens are removed from the back, and then a second pass runs.
        /// </summary>
        public static string[] simplifyPolylines(string[] entities)
        {
            List<int> deleteList = new List<int>();
            int i = 0;
            float x2 = 0;
            float y2 = 0;
            float xn = 0;
            float yn = 0;

            var dx = Math.Abs(xn - x2);
            var dy = Math.Abs(yn - y2);
            bool isFirst = true;
            List<string> kept = null;

            int x = entities.Count();
            // Every token reached here that is not a marker must parse as a number.
            while (i < x-3)
            {
                if (entities[i].Contains("Polyline") && isFirst == true)
                {
                    if(isFirst == true)
                    {
                        // When the first polyline has a single segment, meaning the next marker is
                        // five tokens on, reading starts in the second polyline and the first is
                        // left as it is.
                        if (i + 5 < x && entities[i + 5].Contains("Polyline"))
                        i += 5;
                        i++;
                        x2 = float.Parse(entities[i]);
                        y2 = float.Parse(entities[i + 1]);
                        isFirst = false;
                        // i now points at the end point of the first segment. x2 and y2 hold the
                        // last kept point.
                        i += 2;
                    }
                }
                else
                {
                    while(i < x-3)
                    {
                        if (!entities[i].Contains("Polyline"))
                        {
                            xn = float.Parse(entities[i]);
                            yn = float.Parse(entities[i + 1]);

                            dx = Math.Abs(xn - x2);
                            dy = Math.Abs(yn - y2);

                            // Consecutive segments share a point. For example,
                            // "Polyline,0,0,1,1,1,1,2,2" marks the second "1,1", which leaves
                            // "Polyline,0,0,1,1,2,2".
                            if (dx == 0 && dy == 0)
                            {
                    
                                deleteList.Add(i);
                                deleteList.Add(i + 1);
                            }
                            else
                            {
                                x2 = xn;
                                y2 = yn;
                            }
                            i += 2;
                        }
                        else
                        {
                            // NaN never compares equal, so when there is no point before the last
                            // one, the third case cannot match.
                            float sx2 = float.NaN;
                            float sy2 = float.NaN;
                          
                            if(entities[i-3] != "Polyline")
                            {
                                sx2 = float.Parse(entities[i - 4]);
                                sy2 = float.Parse(entities[i - 3]);
                            } 
                            // dx1,dy1 is the last point before the marker. dx2,dy2 and nfx1,nfy1
                            // are the first two points after it.
                            float dx1 = float.Parse(entities[i - 2]);
                            float dy1 = float.Parse(entities[i - 1]);
                           
                            float dx2 = float.Parse(entities[i + 1]);
                            float dy2 = float.Parse(entities[i + 2]);
                            float nfx1 = float.Parse(entities[i + 3]);
                            float nfy1 = float.Parse(entities[i + 4]);

                            // The polylines meet end to start, so only the marker goes. The
                            // repeated point is left for the second pass.
                            if (dx1 == dx2 && dy1 == dy2)
                            {
                                deleteList.Add(i);
                            }

                            else if (dx1 == nfx1 && dy1 == nfy1)
                            {
                                // The last point equals the end of the next polyline's first
                                // segment, so that segment is reversed in place and the marker is
                                // deleted.
                                float temp1 = dx2;
                                float temp2 = dy2;
                                dx2 = nfx1;
                                dy2 = nfy1;
                                nfx1 = temp1;
                                nfy1 = temp2;
                               
                                entities[i + 1] = dx2.ToString();
                                entities[i + 2] = dy2.ToString();
                                entities[i + 3] = nfx1.ToString();
                                entities[i + 4] = nfy1.ToString();
                                deleteList.Add(i);
                            }
                            else if (sx2 == nfx1 && sy2 == nfy1)
                            {
                                // The point before the last equals the end of the next polyline's
                                // first segment, so the segments on both sides of the marker are
                                // reversed and the marker is deleted.
                                float temp1 = dx1;
                                float temp2 = dy1;
                                dx1 = sx2;
                                dy1 =sy2;
                                sx2 = temp1;
                                sy2 = temp2;
                                temp1 = dx2;
                                temp2 = dy2;
                                dx2 = nfx1;
                                dy2 = nfy1;
                                nfx1 = temp1;
                                nfy1 = temp2;
                                entities[i - 4] = sx2.ToString();
                                entities[i - 3] = sy2.ToString();
                                entities[i - 2] = dx1.ToString();
                                entities[i - 1] = dy1.ToString();
                                entities[i + 1] = dx2.ToString();
                                entities[i + 2] = dy2.ToString();
                                entities[i + 3] = nfx1.ToString();
                                entities[i + 4] = nfy1.ToString();
                                deleteList.Add(i);
                                
                            }
                            // The first point after the marker, as it may have been rewritten,
                            // becomes the last kept point. i moves to the second point.
                            x2 = float.Parse(entities[i + 1]);
                            y2 = float.Parse(entities[i + 2]);
                            i += 3;
                        }
                    }
                }
            }
            kept = entities.ToList();
            // Indices were added in increasing order, so removing from the back keeps each earlier
            // index pointing at the same token.
            for (int z = deleteList.Count() - 1; z >= 0; z--)
            {
                kept.RemoveAt(deleteList[z]);
            }
            int z2 = 0;
            x = kept.Count()-3; 
            deleteList.Clear();
            while(z2<x)
            {
                // Second pass: equal consecutive points are removed, stepping a point (two tokens)
                // at a time and one token over a marker. If the pair sits between two markers, the
                // zero-length polyline is dropped together with its following marker; at the end
                // one point goes, and sortEntities drops the single point with its marker.
                if(kept[z2] == kept[z2+2] && kept[z2+1] == kept[z2+3])
                {
                    if (z2 > 0 && z2 + 4 < kept.Count && kept[z2 - 1] == kept[z2 + 4] && kept[z2-1] == "Polyline")
                    {
                        deleteList.Add(z2);
                        deleteList.Add(z2 + 1);
                        deleteList.Add(z2 + 2);
                        deleteList.Add(z2 + 3);
                        deleteList.Add(z2+4);
                    }
                    else
                    {
                        deleteList.Add(z2);
                        deleteList.Add(z2 + 1);
                    }
                }
                z2 += kept[z2] == "Polyline" ? 1 : 2;
            }
        
            // Removal again runs from the back so that earlier indices do not shift.
            for (int z = deleteList.Count() - 1; z >= 0; z--)
            {
                kept.RemoveAt(deleteList[z]);
            }
            return kept.ToArray();
         }
        /// <summary>
        /// Chains the segments: each group holds segments that each start where the one before
        /// ends, a segment reversed with swap when its other end is the one that meets. The
        /// meeting segments are found through an RBush of the end points.
        /// </summary>
        public static SortedDictionary<int, line> orderLineSegments(SortedList<int, line> geom)
        {
            // Each segment adds two zero-size entries, one for each end point, both carrying the
            // segment's key.
            RBush<vPoint> tree = new RBush<vPoint>();
            foreach (var kv in geom)
            {
                tree.Insert(new vPoint(kv.Value.X1, kv.Value.Y1, kv.Value.X1, kv.Value.Y1) { key = kv.Key });
                tree.Insert(new vPoint(kv.Value.X2, kv.Value.Y2, kv.Value.X2, kv.Value.Y2) { key = kv.Key });
            }
            // used holds every segment already placed in a chain, so each segment ends up in
            // exactly one group.
            HashSet<int> used = new HashSet<int>();
            Dictionary<int, List<line>> groups = new Dictionary<int, List<line>>();
            foreach (int key in geom.Keys)
            {
                if (!used.Add(key))
                    continue;
                List<line> chain = new List<line> { geom[key] };
                // First the chain grows at its end, then at its start.
                for (int atStart = 0; atStart < 2; atStart++)
                {
                    while (true)
                    {
                        line tip = atStart == 0 ? chain[chain.Count - 1] : chain[0];
                        Envelope meet = atStart == 0 ? new Envelope(tip.X2, tip.Y2, tip.X2, tip.Y2) : new Envelope(tip.X1, tip.Y1, tip.X1, tip.Y1);
                        // The search returns entries whose point equals the tip's free end
                        // exactly. The tip's own entries are skipped because it is already used.
                        // When several segments meet there, the first unused one is taken, and the
                        // rest start or join other chains later.
                        int next = tree.Search(meet).Select(p => p.key).Where(k => !used.Contains(k)).DefaultIfEmpty(-1).First();
                        // Keys are never negative, so -1 can only mean that no segment is left at
                        // this point.
                        if (next < 0)
                            break;
                        used.Add(next);
                        if (atStart == 0)
                        {
                            chain.Add(geom[next]);
                            // The added segment does not start where the tip ends, so it met the
                            // tip with its other end and is reversed. For example, with tip
                            // (0,0→1,1) and found (2,2→1,1), the found segment becomes (1,1→2,2).
                            if (chain[chain.Count - 1] != tip)
                                swap(ref chain, chain.Count - 1);
                        }
                        else
                        {
                            chain.Insert(0, geom[next]);
                            // The new first segment does not end where the tip starts, so it is
                            // reversed.
                            if (tip != chain[0])
                                swap(ref chain, 0);
                        }
                    }
                }
                // Each group is keyed by the segment that started it.
                groups[key] = chain;
            }
            return flattenGroups(groups);
        }
        /// <summary>
        /// Numbers the lines of each group one after another and puts a marker line after each
        /// group. For example, groups of 2 and 1 lines give keys 0 and 1 for lines, 2 for a marker,
        /// 3 for a line and 4 for a marker.
        /// </summary>
        public static SortedDictionary<int, line> flattenGroups(Dictionary<int, List<line>> geometry)
        {
            SortedDictionary<int, line> geometry_sorted = new SortedDictionary<int, line>();
            int count = 0;

            // An X1 of NaN is what linesToTokens uses to tell this marker apart from a real line.
            line marker = new line(float.NaN, float.NaN, float.NaN, float.NaN);
            foreach (var group in geometry.Values)
            {
                foreach (var ln in group)
                {
                    geometry_sorted[count] = ln;
                    count++;
                }
                geometry_sorted[count] = marker;
                count++;
            }
            return geometry_sorted;
        }
        public static string[] linesToTokens(SortedDictionary<int, line> geometry)
        {
            // Key o uses slots o*5 to o*5+4, so count*5 slots are needed. Slots that are never
            // written stay null and are filtered out below.
            string[] tokens = new string[geometry.Count * 10 + 1];
            // The output always begins with a marker, even though key 0 leaves its tag slot
            // unwritten; with no line at all that marker is the only token, dropped below.
            tokens[0] = "Polyline";
            foreach (var o in geometry.Keys)
            {
                // For a real line the tag slot is not written, so a group becomes "Polyline"
                // followed by the coordinates of its segments.
                var loc = o * 5;
                line ln = geometry[o];
                if (float.IsNaN(ln.X1))
                {
                    tokens[loc] = "Polyline";
                    tokens[loc + 1] = string.Empty;
                    tokens[loc + 2] = string.Empty;
                    tokens[loc + 3] = string.Empty;
                    tokens[loc + 4] = string.Empty;
                }
                else
                {
                    // ToString follows the invariant culture set in Main, so decimals are written
                    // with a point.
                    tokens[loc + 1] = ln.X1.ToString();
                    tokens[loc + 2] = ln.Y1.ToString();
                    tokens[loc + 3] = ln.X2.ToString();
                    tokens[loc + 4] = ln.Y2.ToString();
                }
            }
            tokens = tokens.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            // This drops the marker of the last group. For example, one group (0,0→1,1),(1,1→2,2)
            // gives "Polyline,0,0,1,1,1,1,2,2".
            return tokens.Take(tokens.Length - 1).ToArray();
        }
        /// <summary>
        /// Reverses the segment at the given index. line is a struct, so the indexer returns a
        /// copy, and the reversed copy has to be stored back.
        /// </summary>
        public static void swap(ref List<line> sL, int key)
        {
            line ln = sL[key];
            float x = ln.X1;
            float y = ln.Y1;
            ln.X1 = ln.X2;
            ln.Y1 = ln.Y2;
            ln.X2 = x;
            ln.Y2 = y;
            sL[key] = ln;
        }
        /// <summary>
        /// Does the same for a segment stored in a SortedList under the given key.
        /// </summary>
        public static void swap(ref SortedList<int, line> sL, int key)
        {
            line ln = sL[key];
            float x = ln.X1;
            float y = ln.Y1;
            ln.X1 = ln.X2;
            ln.Y1 = ln.Y2;
            ln.X2 = x;
            ln.Y2 = y;
            sL[key] = ln;
        }
    }


}
