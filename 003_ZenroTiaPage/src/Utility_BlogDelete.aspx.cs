/*
 * Deletes one blog post of the logged-in user and writes "OK" or an error text. Page_Load checks
 * the login, the numeric id and a checksum that Common.Sign builds from the id and the viewer's
 * id. It then loads the post, confirms the viewer wrote it, deletes it through XBlogs.Entity and
 * removes the id from XBlogs, XDocuments and XAttributes. Attachment files on disk, with their
 * image thumbnails, are removed last. Every failure is thrown as an exception, and Page_Error
 * writes its message as the whole response.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ZenroTia.Entity;
using System.Collections.Generic;
using System.IO;

namespace ZenroTia.Page
{
    /// <summary>
    /// 删除微博
    /// </summary>
    public class _Utility_BlogDelete : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.ContentType = "text/html;charset=UTF-8";
            //-----------------------
            UserInfo browse = Users.Browse;
            if (!browse.IsLogin)
            {
                throw new Exception("ERROR LOGIN");
            }
            //-----------------------
            int id = 0;
            if (Request["id"] == null)
            {
                throw new Exception("ERROR WEIBO ID(NULL)");
            }
            try
            {
                // XString.PureNumber runs first; if int.Parse still fails, the reply names the id
                // as not digital.
                id = int.Parse(XString.PureNumber(Request["id"].ToString()));
            }
            catch (Exception)
            {
                throw new Exception("ERROR WEIBO ID(NOT DIGITAL)");
            }
            if (id <= 0)
            {
                // Zero and negative ids are refused before any lookup.
                throw new Exception("ERROR WEIBO ID(TOO LITTLE)");
            }
            //-----------------------
            if (Request["checksum"] == null)
            {
                throw new Exception("ERROR CHECKSUM CODE(NULL)");
            }
            string checksum = XString.SqlSafe(Request["checksum"].ToString().ToLower());
            // The expected value signs the id, "!delete." and the viewer id: for post 42 and user
            // 7, Common.Sign receives "42!delete.7". The comparison ignores case, so only a
            // checksum made for this post and this viewer passes.
            if (string.Compare(checksum, Common.Sign(id + "!delete." + browse.id), true) != 0)
            {
                throw new Exception("ERROR CHECKSUM CODE(NOT EQ)");
            }
            //-----------------------
            BlogInfo info = XBlogs.Load(id);
            if (info == null)
            {
                throw new Exception("ERROR BLOG INFORMATION(NOT LOAD)");
            }
            // Only the post's author may delete it, even when the checksum matches.
            if (info.idUser != browse.id)
            {
                throw new Exception("ERROR BLOG ACCESS");
            }
            
            //-----------------------
            List<DocumentInfo> docInfos = XDocuments.Entity.Query("WHERE IDINFO=" + id + "", "ORDER BY ID");
            //-----------------------
            if (XBlogs.Entity.Delete(id,browse.id))
            {
                //-----------------------
                XBlogs.Remove(id);
                XDocuments.Remove(id);
                XAttributes.Remove(id);
                //-----------------------
                browse.iBlogs -= 1;
                //-----------------------
                try
                {
                    foreach (DocumentInfo dinfo in docInfos)
                    {
                        if (!dinfo.cImageUrl.ToLower().StartsWith("http://"))
                        {
                            // 物理删除文件
                            if (File.Exists(Me.HostPath + dinfo.cImageUrl))
                            {
                                //删除附件文件
                                try
                                {
                                    File.Delete(Me.HostPath + dinfo.cImageUrl);
                                }
                                catch(Exception err)
                                {
                                    // The outer catch wraps this exception again, so the response
                                    // reads "ERROR ERROR ..." even though the post has already
                                    // been deleted by this point.
                                    throw new Exception("ERROR " + err.Message);
                                }
                                // now thumbs
                                string url = dinfo.cImageUrl.ToLower();
                                if (url.EndsWith(".gif") || url.EndsWith(".bmp") ||
                                    url.EndsWith(".jpg") || url.EndsWith(".jpeg") || url.EndsWith(".png"))
                                {
                                    // The thumbnail name inserts "_thumbs" before the last dot:
                                    // "photos/Cat.JPG" passes the lowercase extension check and
                                    // becomes "photos/Cat_thumbs.JPG". File.Delete does not throw
                                    // when that file is absent.
                                    int splitter = dinfo.cImageUrl.LastIndexOf(".");
                                    string ul = dinfo.cImageUrl.Substring(0, splitter) + "_thumbs" + dinfo.cImageUrl.Substring(splitter);
                                    try
                                    {
                                        File.Delete(Me.HostPath + ul);
                                    }
                                    catch (Exception err)
                                    {
                                        throw new Exception("ERROR " + err.Message);
                                    }
                                }
                            }
                        }
                    }
                    //-----------------
                    Response.Write("OK");
                }
                catch (Exception err)
                {
                    throw new Exception("ERROR "+err.Message);
                }
            }
            else
            {
                throw new Exception("ERROR BLOG DELETE");
            }
        }

        protected void Page_Error(object sender, EventArgs e)
        {
            // GetBaseException returns the innermost exception. The exceptions thrown above carry
            // no inner exception, so the message is the thrown text itself. ClearError suppresses
            // the default error page, so the client receives only that text.
            Exception error_ = Server.GetLastError().GetBaseException();
            Response.Write(error_.Message);
            Server.ClearError();
        }
    }
}
