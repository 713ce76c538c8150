// Stand-in for the part of IKVM's java.util that the MPXJ stand-in hands to the program.
using System;

namespace java.util
{
    public class Date
    {
        internal DateTime value;

        internal Date(DateTime value)
        {
            this.value = value;
        }
    }

    public class Calendar
    {
        public const int YEAR = 1;
        public const int MONTH = 2;
        public const int DATE = 5;
        public const int HOUR_OF_DAY = 11;
        public const int MINUTE = 12;
        public const int SECOND = 13;

        private DateTime time;

        /// <summary>
        /// getInstance starts at DateTime's default value here, not the current time as in
        /// java.util.Calendar, so setTime must be called before get.
        /// </summary>
        public static Calendar getInstance()
        {
            return new Calendar();
        }

        public void setTime(Date date)
        {
            time = date.value;
        }

        public int get(int field)
        {
            switch (field)
            {
                case YEAR: return time.Year;
                case MONTH: return time.Month - 1;
                case DATE: return time.Day;
                case HOUR_OF_DAY: return time.Hour;
                case MINUTE: return time.Minute;
                case SECOND: return time.Second;
                // Any field not listed throws ArgumentException here, even one that
                // java.util.Calendar supports, such as the day of the week.
                default: throw new ArgumentException(String.Format("Unknown calendar field {0}", field));
            }
        }
    }

    public class Number
    {
        private double value;

        internal Number(double value)
        {
            this.value = value;
        }

        public int intValue()
        {
            return (int)value;
        }

        public double doubleValue()
        {
            return value;
        }
    }

    public class List
    {
        private System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();

        internal void add(object item)
        {
            items.Add(item);
        }

        public object get(int index)
        {
            return items[index];
        }

        public int size()
        {
            return items.Count;
        }

        public Iterator iterator()
        {
            return new Iterator(this);
        }
    }

    public class Iterator
    {
        private List list;
        private int position;

        internal Iterator(List list)
        {
            this.list = list;
        }

        public bool hasNext()
        {
            return position < list.size();
        }

        public object next()
        {
            return list.get(position++);
        }
    }
}
