using System.Collections.Generic;

namespace MyCode
{
    /// <summary>
    /// Received packets kept in Timetag order. TryGet takes the oldest; BuffTime is the seconds
    /// between the oldest and the newest buffered.
    /// </summary>
    public class SortBuff<T> where T : Itimepkg
    {
        readonly List<T> buff = new List<T>();

        public void Add(T item)
        {
            int i = buff.FindLastIndex(x => x.Timetag <= item.Timetag);
            buff.Insert(i + 1, item);
        }
        public bool TryGet(out T item)
        {
            if (buff.Count == 0)
            {
                item = default(T);
                return false;
            }
            item = buff[0];
            buff.RemoveAt(0);
            return true;
        }
        public float BuffTime => buff.Count < 2 ? 0 : buff[buff.Count - 1].Timetag - buff[0].Timetag;
    }
}
