/*
 * Sorts primitives in place in ascending SphereDistance, nearest first, with either a two-pass
 * shell sort or an insertion sort. Both keep the array they were given in the static field
 * wallArray, which stays pointing at the last array sorted.
 */
namespace BraviRel
{
    public static class Sort
    {
        public static Primitive[] wallArray;

        public static void ShellSort(ref Primitive[] array)
        {
            wallArray = array;
            int i, j;
            // Gaps run 3 and then 1: after the pass with 3, 3 / 2 = 1 sets h to 1; after the pass
            // with 1, 1 / 2 = 0 and h == 1 sets h to 0, ending the loop.
            int h = 3;

            do
            {
                for (i = 0; i < wallArray.Length; i++)
                {
                    j = i;
                    Primitive v = wallArray[i];
                    // The j >= h test keeps j - h inside the array.
                    for (; j >= h && wallArray[j - h].SphereDistance > v.SphereDistance; j -= h)
                    {
                        wallArray[j] = wallArray[j - h];
                    }
                    wallArray[j] = v;
                }
                if (h / 2 != 0)
                    h /= 2;
                else if (h == 1)
                    h = 0;
                else h = 1;
            } while (h != 0);
        }

        public static void InsertSort(ref Primitive[] array)
        {
            wallArray = array;
            // DrawMap sorts the same array on every frame, so the input is usually close to sorted
            // and few elements have to move.
            for (int i = 1; i < wallArray.Length; i++)
            {
                int j;
                Primitive v = wallArray[i];
                j = i;
                // Strict > leaves walls with equal distances in their previous relative order.
                for (; j > 0 && wallArray[j - 1].SphereDistance > v.SphereDistance; j--)
                {
                    wallArray[j] = wallArray[j - 1];
                }

                wallArray[j] = v;
            }
        }
    }
}
