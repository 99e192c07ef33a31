/*
 * Writes a file so that the old contents can be put back if replacing it fails. When the target
 * exists, the data first goes to a sibling "_temp" file. The original is then renamed to "_old",
 * the temp file is renamed into place, and the "_old" copy is deleted. If either rename fails,
 * "_old" is moved back and the method returns false.
 */
using System.IO;
using System.Text;

namespace RenleRia.Utility
{
    using File = System.IO.File;
    public class FileUtils
    {
        protected const string  TEMP_SUFFIX = "_temp";
        protected const string  MOVE_SUFFIX = "_old";

        public static bool    safe_save(string path_to_file, byte[] data)
        {
            // see if the file currently exists.
            bool    file_exists = false;
            bool    progress_in_file_has_been_made = false;
            string  path_to_temp = null;
            string  path_to_move = null;
            try {
                if (File.Exists(path_to_file)) {
                    file_exists = true;
                    // For dir/save.dat this builds dir/save_temp.dat and dir/save_old.dat, joined
                    // with Manager's directory separator.
                    path_to_temp = Path.GetDirectoryName(path_to_file);
                    path_to_temp = path_to_temp + Manager.system_dir_seperator() + 
                        Path.GetFileNameWithoutExtension(path_to_file);
                    path_to_move = path_to_temp + MOVE_SUFFIX + Path.GetExtension(path_to_file);
                    path_to_temp = path_to_temp + TEMP_SUFFIX + Path.GetExtension(path_to_file);
                    // Clears any leftover _old file first, because File.Move will not overwrite an
                    // existing target; File.Delete does nothing when the file is absent.
                    File.Delete(path_to_move); // delete if we already have an old move file. It will not overwrite.
                }
                else {
                    // With no existing file the data goes straight to the target, and a failure of
                    // the later same-path move is only logged; the method then returns true.
                    path_to_temp = path_to_file;
                }
                File.WriteAllBytes(path_to_temp, data);
            }
            catch (System.Exception e)
            {
                GCLogging.log_debug("Exception thrown during safe_save 1, " + e.ToString());
                return  false;
            }
            try {
                if (file_exists) {
                    File.Move(path_to_file, path_to_move);
                }
                File.Move(path_to_temp, path_to_file);
            }
            catch (System.Exception e)
            {
                GCLogging.log_debug("Exception thrown during safe_save 2, " + e.ToString());
                progress_in_file_has_been_made = true;
            }

            // if this has been made to run atomically, we don't have to worry about a file not existing.
            try {
                if (file_exists) {
                    if (progress_in_file_has_been_made) {
                        // Restores the original. If the first rename had failed, _old does not
                        // exist, so this move throws and false comes from the catch; the temp file
                        // is left in place either way.
                        File.Move(path_to_move, path_to_file);
                        return  false;
                    }
                    else {
                        File.Delete(path_to_move);
                    }
                }
            }
            catch (System.Exception e)
            {
                GCLogging.log_debug("Exception thrown during safe_save 3, " + e.ToString());
                return  false;
            }
            return  true;
        }   // safe_save

        public static bool    safe_save(string path_to_file, string data)
        {
            return  safe_save(path_to_file, Encoding.UTF8.GetBytes(data));
        }   // safe_save
    }   // FileUtils
}
