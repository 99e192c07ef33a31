/*
 * Renders a Hashtable, including any nested tables, as readable text, and lists a table's keys as
 * strings.
 */
using System.Collections;
using System.Text;

namespace RenleRia.Utility
{
    public class HashtableUtils
    {
        public HashtableUtils()
        {
        }

        /// <summary>
        /// The top-level call (no builder given) adds the header and returns the whole text. Nested
        /// calls append into the caller's builder, close with "}, " and return null. For example,
        /// {a:1, b:{c:null}} can give "HashTable contents: {a : 1\nb : {c : (null)\n}, }", with
        /// entry order set by the Hashtable.
        /// </summary>
        public static  string  print_hashtable(Hashtable table, StringBuilder text_object = null)
        {
            bool first = false;
            if (text_object == null)
            {
                first = true;
                text_object = new StringBuilder("HashTable contents: {");
            }
            foreach (DictionaryEntry entry in table)
            {
                if (entry.Value is System.Collections.Hashtable) {
                    text_object.Append(entry.Key.ToString() + " : {");
                    HashtableUtils.print_hashtable((Hashtable)entry.Value, text_object);
                }
                else {
                    text_object.Append(entry.Key.ToString() + " : " + ((entry.Value == null)?("(null)"):(entry.Value.ToString())) + "\n");
                }        
            }
            text_object.Append("}");
            if (first)
            {
                return  text_object.ToString();
            }
            text_object.Append(", ");
            return  null;
        }

        public  static  string[]    get_keys_string_array(Hashtable table)
        {
            // Keys come out in the table's enumeration order, each converted with ToString.
            string[]    temp = new string[table.Keys.Count];
            int i = 0;
            foreach (DictionaryEntry entry in table)
            {
                temp[i++] = entry.Key.ToString();
            }
            return  temp;
        }
    } // HashtableUtils
}
