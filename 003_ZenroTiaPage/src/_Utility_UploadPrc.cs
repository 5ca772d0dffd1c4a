/*
 * Receives files posted by the upload panel's movie and works out the uploading user. It stores
 * each file according to the kind Common.FileStyle gives its extension. It then appends a
 * DocumentInfo for the file to the user's pending attachment set, the one ImageOne counts and
 * clears. The user is the session user unless a valid signed id names another, and a file whose
 * name and length match one already in the set is skipped. Errors are written as text into the
 * response, which is always ended.
 */
using System;
using System.IO;
using System.Web;
using SWB = ZenroTia.Entity;

public class _Utility_UploadPrc : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            #region Web For Upload
            // Nothing is processed unless a Filedata file is present, but once it is, every posted
            // file key is handled in the loop.
            if (Request.Files["Filedata"] != null)
            {
                SWB.UserInfo oUser = SWB.Users.Browse;
                if (Request["id"] != null)
                {
                    string strId = Request["id"].ToString();
                    // The first nine characters are taken as the user id and the rest as the
                    // signature, compared case-insensitively; on a mismatch the session user
                    // stays.
                    if (String.Compare(strId.Substring(9), Common.Sign("A" + strId.Substring(0, 9) + "b"), true) == 0)
                        oUser = SWB.Users.Find(int.Parse(strId.Substring(0, 9)));
                }
                if (!IndexHelper.IsUser(oUser.id))
                {
                    Response.Write("Invalid borswe id !");
                    return;
                }

                SWB.BlogWriter oBlog = SWB.Attachments.My(oUser.id);

                foreach (string strKey in Request.Files.AllKeys)
                {
                    HttpPostedFile oFile = Request.Files[strKey];
                    string strName = Common.GetFilename(oFile.FileName.ToLower());
                    int intLength = oFile.ContentLength;
                    if (oBlog.IsDuplicatedFile(strName, intLength))
                        continue;

                    string strType = Common.GetExtention(oFile.FileName.ToLower());
                    string strWeb = SWB.XContent.Filename(oUser.id, strName, strType);
                    string strFile = Server.MapPath("/") + "/" + strWeb;
                    // The temporary name inserts _tmp before the extension, so files/a.doc becomes
                    // files/a_tmp.doc.
                    string strTemp = strFile.Replace("." + strType, "_tmp." + strType);

                    // One timestamp is shared by the stored content and its record.
                    DateTime dtmNow = DateTime.Now;

                    int intStyle = Common.FileStyle(strType);
                    // Kind 1 is saved to disk with an 88 by 88 copy under a _thumbs name; the
                    // record is added only if both steps succeed, since it sits inside the try.
                    if (intStyle == 1)
                    {
                        try
                        {
                            oFile.SaveAs(strFile);

                            Thumbs th = new Thumbs();
                            th.ToThumbnail(strWeb, strWeb.Replace("." + strType, "_thumbs." + strType), 88, 88);

                            oBlog.files.Add(new SWB.DocumentInfo(oBlog.Id, oBlog.IdProject, oUser.id, intLength, strType, strWeb, strName, "", dtmNow));
                        }
                        catch (Exception ex)
                        {
                            Response.Write(ex.Message);
                        }
                    }
                    else if (intStyle == 2)
                    {
                        // Kind 2 is stored through XContent.Save and also copied to the temporary
                        // file so FileDrawer can extract text, which becomes the record's text.
                        SWB.XContent.Save(strWeb, oFile, dtmNow);
                        try
                        {
                            oFile.SaveAs(strTemp);
                        }
                        catch (Exception ex)
                        {
                            Response.Write(ex.Message);
                        }
                        string strText = "";
                        using (SWB.FileDrawer oDrawer = new SWB.FileDrawer())
                        {
                            try
                            {
                                // If extraction throws, the exception message is stored as the
                                // text; the finally block removes the temporary file either way.
                                strText = oDrawer.Draw(strTemp);
                            }
                            catch (Exception ex)
                            {
                                strText = ex.Message;
                            }
                            finally
                            {
                                if (File.Exists(strTemp))
                                {
                                    try
                                    {
                                        File.Delete(strTemp);
                                    }
                                    catch (Exception ex)
                                    {
                                        Response.Write(ex.Message);
                                    }
                                }
                            }
                        }

                        oBlog.files.Add(new SWB.DocumentInfo(oBlog.Id, oBlog.IdProject, oUser.id, intLength, strType, strWeb, strName, strText, dtmNow));
                    }
                    else if (intStyle == 3)
                    {
                        try
                        {
                            oFile.SaveAs(strFile);
                        }
                        catch (Exception ex)
                        {
                            Response.Write(ex.Message);
                        }
                        // Unlike kind 1, kinds 3 and 4 add their record, tagged radio or video,
                        // even when the save above failed.
                        oBlog.files.Add(new SWB.DocumentInfo(oBlog.Id, oBlog.IdProject, oUser.id, intLength, strType, strWeb, strName, "radio", dtmNow));
                    }
                    else if (intStyle == 4)
                    {
                        try
                        {
                            oFile.SaveAs(strFile);
                        }
                        catch (Exception ex)
                        {
                            Response.Write(ex.Message);
                        }
                        oBlog.files.Add(new SWB.DocumentInfo(oBlog.Id, oBlog.IdProject, oUser.id, intLength, strType, strWeb, strName, "video", dtmNow));
                    }
                    else
                    {
                        // Any other kind is stored through XContent.Save and recorded with the
                        // text unknow.
                        SWB.XContent.Save(strWeb, oFile, dtmNow);
                        oBlog.files.Add(new SWB.DocumentInfo(oBlog.Id, oBlog.IdProject, oUser.id, intLength, strType, strWeb, strName, "unknow", dtmNow));
                    }
                }
            }
            #endregion
        }
        catch (Exception ex)
        {
            // Records added before a failure stay in the set.
            Response.Write(ex.Message);
        }
        Response.End();
    }
}
