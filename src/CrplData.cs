/*
 * Holds one CRPL value as a type tag plus a field for each kind; each constructor sets the tag and
 * the matching field. The getters convert on demand: numbers and strings convert to one another,
 * and anything they cannot convert gives 0 or an empty string. Text is parsed and formatted with
 * the invariant culture, so results do not depend on the machine's locale.
 */
using System.Collections.Generic;
using System.Globalization;

public partial class CrplCore {
    // A CRPL value: NULL, INT, FLOAT, STRING or LIST. A list is shared by reference.
    public partial class Data {
        public TYPE type = TYPE.NULL;
        public int int_val;
        public float float_val;
        public string string_val;
        public List<Data> list_val;

        /// <summary>
        /// Leaves the tag at NULL, so every getter returns its fallback value.
        /// </summary>
        public Data() {
        }

        public Data(int i) {
            type = TYPE.INT;
            int_val = i;
        }

        public Data(float f) {
            type = TYPE.FLOAT;
            float_val = f;
        }

        public Data(string s) {
            type = TYPE.STRING;
            string_val = s;
        }

        public Data(List<Data> l) {
            type = TYPE.LIST;
            list_val = l;
        }

        /// <summary>
        /// Because this hides object.GetType with new, a call through an object reference still
        /// returns the .NET type, not the tag.
        /// </summary>
        public new TYPE GetType() {
            return type;
        }

        public int GetInt() {
            if (type == TYPE.INT) {
                return int_val;
            } else if (type == TYPE.FLOAT) {
                // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
                return (int)float_val;
            } else if (type == TYPE.STRING) {
                int i;
                if (int.TryParse(string_val, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) {
                    return i;
                }
                // A string such as "3.7" fails the integer parse, then gives 3 here.
                float f;
                if (float.TryParse(string_val, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
                    return (int)f;
                }
            }
            return 0;
        }

        public float GetFloat() {
            if (type == TYPE.INT) {
                return int_val;
            } else if (type == TYPE.FLOAT) {
                return float_val;
            } else if (type == TYPE.STRING) {
                float f;
                if (float.TryParse(string_val, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) {
                    return f;
                }
            }
            return 0;
        }

        public string GetString() {
            if (type == TYPE.INT) {
                return int_val.ToString(CultureInfo.InvariantCulture);
            } else if (type == TYPE.FLOAT) {
                return float_val.ToString(CultureInfo.InvariantCulture);
            } else if (type == TYPE.STRING) {
                // A STRING holding null reads as empty.
                return string_val == null ? string.Empty : string_val;
            } else if (type == TYPE.LIST) {
                List<string> items = new List<string>();
                foreach (Data d in list_val) {
                    // Recurses, so nested lists render nested and strings are not quoted: a list
                    // of 1 and "a" gives "[1, a]".
                    items.Add(d.GetString());
                }
                return "[" + string.Join(", ", items.ToArray()) + "]";
            }
            return string.Empty;
        }

        // A value that is not a list gives a new empty list.
        public List<Data> GetList() {
            if (type == TYPE.LIST && list_val != null) {
                return list_val;
            }
            return new List<Data>();
        }
    }
}
