/*
 * Keeps an in-progress blog entry and its uploaded attachments for each browse id in a
 * process-wide list, and removes those attachment files from disk on request. Attachments.My
 * returns the writer for an id, creating and registering one when none matches, and
 * Attachments.Clear drops it from the list; both scan the list while holding ItemsLock.
 * BlogWriter.Clear deletes the local files behind its attachment list, thumbnails included, and
 * empties that list, but it leaves the writer registered in Attachments.
 */
using System;
using System.Collections.Generic;

namespace ZenroTia.Entity
{
    public sealed class BlogWriter
    {
        public int Id = 0;
        public BlogInfo blog = new BlogInfo();
        public List<DocumentInfo> files = new List<DocumentInfo>();

        public int Schadule = -1;
        public int IdProject = 0;

        public DateTime CreateTime = DateTime.Now;

        /// <summary>
        /// Holds the message of the latest file-deletion failure in Clear; a later failure
        /// overwrites it, and nothing resets it.
        /// </summary>
        public string _err = "";

        //------------------------------------
        public void Reset()
        {
            // Resets only the schedule and the timestamp; blog, files, Id and IdProject keep their
            // values.
            Schadule = -1;
            CreateTime = DateTime.Now;
        }

        /// <summary>
        /// Returns a label that names the repeat count for each ScheduleInterval value: daily for 7
        /// days, weekly for 4 weeks, monthly for 6 months, yearly for 5 years. Any other int
        /// returns "未知".
        /// </summary>
        public string SchaduleName(int idx)
        {
            if (idx == (int)ScheduleInterval.单次)
            {
                return "单次";
            }
            else  if (idx == (int)ScheduleInterval.日)
            {
                return "1次/每天(共7天)";
            }
            else if (idx == (int)ScheduleInterval.周)
            {
                return "1次/每周(共4周)";
            }
            else if (idx == (int)ScheduleInterval.月)
            {
                return "1次/每月(共6月)";
            }
            else if (idx == (int)ScheduleInterval.年)
            {
                return "1次/每年(共5年)";
            }
            return "未知";
        }

        public bool IsDuplicatedFile(string file_name,int file_length)
        {
            // A match needs an equal size and a case-insensitively equal cThumbUrl, so the same
            // name with a different size is not a duplicate.
            foreach (DocumentInfo file in files)
            {
                //判断文件是否满足SIZE,NAME都相同
                if (file.iFilesize == file_length && 0 == String.Compare(file.cThumbUrl.ToLower(), file_name.ToLower(), true))
                { 
                    return true;
                }
            }
            return false;
        }

        public void Clear()
        {
            #region 文件清理
            foreach (DocumentInfo file in files)
            {
                if (!file.cImageUrl.ToLower().StartsWith("http://"))
                {
                    // A failed delete is recorded in _err and the loop continues, so one missing
                    // or locked file does not stop the remaining deletions.
                    try
                    {
                        System.IO.File.Delete(Me.HostPath + file.cImageUrl);
                    }
                    catch (Exception e)
                    {
                        _err = e.Message;//当作正常
                    }

                    string ext = file.cImageUrl.ToLower();

                    // For gif, bmp, jpg, jpeg and png files, the thumbnail named the way
                    // ImageFrame names it is deleted as well, so "x.png" also removes
                    // "x_thumbs.png".
                    if (ext.EndsWith(".gif") || ext.EndsWith(".bmp") || ext.EndsWith(".jpg") || ext.EndsWith(".jpeg") || ext.EndsWith(".png"))
                    {
                        int fdot = file.cImageUrl.LastIndexOf(".");
                        ext = file.cImageUrl.Substring(0, fdot) + "_thumbs" + file.cImageUrl.Substring(fdot);
                        try
                        {
                            System.IO.File.Delete(Me.HostPath + ext);
                        }
                        catch (Exception e)
                        {
                            _err = e.Message;//当作正常
                        }
                    }
                }
            }
            files.Clear();
            #endregion
        }
    }

    public static class Attachments
    {
        /// <summary>
        /// Shared by every request and changed and read under ItemsLock, so entries persist until
        /// Clear removes them.
        /// </summary>
        public static List<BlogWriter> Items = new List<BlogWriter>();
        /// <summary>
        /// Guards both the search-and-add in My and the removal in Clear, so two concurrent
        /// requests cannot register two writers for one id.
        /// </summary>
        private static readonly object ItemsLock = new object();
        //--------------------------------
        public static BlogWriter My(int idBrowse)
        {
            lock (ItemsLock)
            {
                // An idBrowse of 0 or less skips the search, so every such call adds a fresh
                // writer to Items.
                if (idBrowse > 0)
                {
                    foreach (BlogWriter writer in Items)
                    {
                        if (writer.Id == idBrowse)
                        {
                            return writer;
                        }
                    }
                }

                BlogWriter newer = new BlogWriter() { Id = idBrowse };
                Items.Add(newer);
                return newer;
            }
        }

        public static void Clear(int idBrowse)
        {
            lock (ItemsLock)
            {
                foreach (BlogWriter writer in Items)
                {
                    if (writer.Id == idBrowse)
                    {
                        Items.Remove(writer);//删除数组项,避免多次点击添加按钮导致的累积问题
                        // Breaking right after Remove stops the enumeration before it reads the
                        // modified list, which would throw. Only the first writer with the id is
                        // removed.
                        break;
                    }
                }
            }
        }
    }
}
