/*
 * Holds a fixed table of Chinese interface strings and their English text. Initialize is the only
 * code that fills the table, so before it runs C returns every string unchanged. C gives the
 * English text only when XConfig.IsEnglish is set and the exact Chinese string is a key; otherwise
 * it returns the string passed in.
 */
using System;
using System.Collections.Generic;

public static class Z
{
    /// <summary>
    /// Registers every pair in order; calling it twice adds each key to Items again but leaves hash
    /// unchanged, because Append keeps the first English text for a key.
    /// </summary>
    public static void Initialize() {
        // Keys are matched character for character, so full-width and ASCII punctuation must be
        // exactly as the pages pass them.
        Append("2..16个汉字,实名最好！", "Prefer real name, 2...16 chars.");
        Append("TA的关注", "His fans");
        Append("TA的粉丝", "His focus");
        Append("一星", "1 Star");
        Append("三星", "3 Star");
        Append("上一页", "Last");
        Append("上传", "Upload");
        Append("上传时间", "Upload at");
        Append("上级", "Parent");
        Append("上级目录", "Parent");
        Append("下一页", "Next");
        Append("下次自动登录", "Auto login next time");
        Append("下级", "Low level");
        Append("不行啊！提交数据还有错误哦！", "Oh! Have error!");
        Append("不限", "All");
        Append("专题", "Subject");
        Append("个人信息", "Personal");
        Append("个人文档", "Personal");
        Append("中期", "Ongoing");
        Append("五星", "5 Star");
        Append("今天", "Today");
        Append("会议", "Meet");
        Append("保密", "Crypt");
        Append("信息", "Info");
        Append("信息不太靠谱！", "blogs not fly");
        Append("修改", "Modify");
        Append("修改口令", "Password update");
        Append("入职", "Join");
        Append("全部项目", "Project list");
        Append("公共文档", "Public");
        Append("公共的事", "Public");
        Append("关注", "Focus");
        Append("关注热点", "Focus words");
        Append("创建", "Create");
        Append("创建里程碑", "Mile stone");
        Append("删除", "Delete");
        Append("删除所有", "Del All");
        Append("刷新", "Flush");
        Append("加入", "Join");
        Append("即将结束！", "End immediately!");
        Append("原微博已经被删除！", "Original deleted");
        Append("原文", "Original");
        Append("取消", "Remove");
        Append("取消关注", "Cancel");
        // Several Chinese keys may share one English text, as here and with 取消关注; only the keys
        // must differ.
        Append("取消关注(互粉)", "Cancel");
        Append("取消口令", "Cancel password");
        Append("口令保护", "Password protect");
        Append("口令已取消，请点击提交", "No pwd, click to submit");
        Append("同上", "same password");
        Append("自定", "UserDefine");
        Append("售中", "Sale");
        Append("售前", "Prior");
        Append("售后", "After");
        Append("培训", "Train");
        Append("姓名", "Name");
        Append("字节", "bytes");
        Append("完成", "Finish");
        Append("实际结果", "Really");
        Append("密码", "Password");
        Append("密码确认", "Confirm");
        Append("尚未加入", "not join");
        Append("展开专题讨论", "Create subject");
        Append("左右两个标尺可拖动！", "Drop slides");
        Append("左右滑动查看项目进度；点击进入项目；", "Slide to see project progress");
        Append("已加入", "Joined");
        Append("已回复", "Repeated");
        Append("已经注册了？请登录", "Please login if registed...");
        Append("已解决", "Resolved");
        Append("帮助", "Help");
        Append("延误", "Delay");
        Append("开始", "Start");
        Append("待回复", "Expect");
        Append("待解决", "Hope");
        Append("微博", "Blogs");
        Append("微博搜索", "Search blogs");
        Append("性别", "Gender");
        Append("恢复", "Restore");
        Append("您尚未参加该项目！", "Not joined");
        Append("您已参加如下项目", "Have joined");
        Append("您的好友(关注与粉丝)", "Your friends");
        Append("您确定要删除这个项目及其所有信息？", "Really want to delete project?");
        Append("成员", "Members");
        Append("我的信息", "My Info");
        Append("我的关注", "MyFocus");
        Append("我的微博", "My Blogs");
        Append("我的文档", "My Docs.");
        Append("我的粉丝", "My Fans");
        Append("或指定日期", " By date ");
        Append("所有部门", "Department");
        Append("手机", "Mobile");
        Append("提交", "Submit");
        Append("提前", "Early");
        Append("提问", "Question");
        Append("搜索", "Search");
        Append("搜索信息.文档", "Search blogs");
        Append("搜索微博", "Search blogs");
        Append("文件", "file");
        Append("文件名", "Filename");
        Append("文本", "Text");
        Append("文档", "Document");
        Append("文章已经被删除!", "Blog deleted");
        Append("新口令", "New password");
        Append("新建部门", "New");
        Append("新建项目", "New");
        Append("新鲜出炉", "NEW");
        Append("时间", "Time");
        Append("时间段", "Time");
        Append("易享", "EasyShare");
        Append("有什么新鲜事告诉大家？点击发表...", "Create new blog");
        Append("未知部门", "Unknow dept.");
        Append("本周", "Week");
        Append("本月", "Month");
        Append("本项目尚无任何记载！", "No any blogs");
        Append("来自", "from");
        // Capital C, so the lowercase replacement in C leaves this text as it is.
        Append("查找同事", "Search Colleagues");
        Append("查找项目", "Search");
        Append("查看原文", "original");
        Append("查看微博", "blog");
        Append("查看文档", "file");
        Append("标记", "Mark");
        Append("正常", "General");
        Append("没有合适的微博信息...", "no blogs");
        Append("注册口令", "Regist password");
        Append("活动", "Active");
        Append("添加文件夹", "Add dir");
        Append("点击加入部门", "JOIN");
        Append("点击头像与TA私信，点击登录名访问TA的首页", "Click photo to msg");
        // Lowercase, so under the release value checked in C this shows as "Search family".
        Append("点击搜索同事", "Search colleagues");
        Append("点击搜索微博", "Search blogs");
        Append("点击记录个人事务...", "Record personal");
        Append("点击踢出下面的成员", "Kick out");
        Append("点击这里发布公告,通知等...", "Record blog as note");
        Append("状态", "Status");
        Append("用户", "user");
        Append("用途", "Usage");
        Append("申请成功，请稍等！", "OK! Please wait for..");
        Append("电话", "Phone");
        Append("登录名", "Login Name");
        Append("知道口令的同事方能加入项目", "Who can login know password");
        Append("确定要删除这个文章吗？", "Are you sure delete this blog?");
        Append("确实要删除这个项目吗？", "Are you sure delete this project?");
        Append("离职", "Leave");
        Append("私事", "Private");
        Append("私人的事", "Private");
        Append("私信", "Msg");
        Append("积分与排名", "Rank");
        Append("稍旧", "Older");
        Append("简介", "Subtract");
        Append("粉丝", "Fans");
        Append("结束", "Finish");
        Append("计划目标", "Expected");
        Append("记录进展", "Create blogs");
        Append("记录项目进展？点击发表...", "Record progress..");
        Append("评论", "Discuss");
        Append("该登录名别人先用了！", "The login name hasused by other.");
        Append("该部门的成员", "Members");
        Append("该部门的项目", "Projects");
        Append("请联系管理员获取注册口令", "Please contact admin to get regist password.");
        Append("请输入内容", "Please input");
        Append("请输入同事信息", "Colleague Info");
        Append("请输入同事电话、邮箱等任何内容快速查找...", "Colleague Info");
        Append("请选择上级部门", "Parent dept.");
        Append("请选择上级项目", "Parent project.");
        Append("请选择项目", "Select a project");
        Append("谈判", "Negotiation");
        Append("转发", "Forward");
        Append("较新", "Newer");
        Append("输入内容太长（限64个字）", "Limit to 64 chars");
        Append("近期不活跃！", "Not recently active!");
        Append("返回", "Back");
        Append("还可能于附件之中，请点击附件查看", "please see in attachments");
        Append("还没注册？", "Not registed?");
        Append("退出", "Exit");
        Append("邀请领导", "Invite");
        Append("邮箱", "Email");
        Append("部门", "Department");
        Append("部门列表", "Dept. List");
        // Too short and too long share one English text, which states the allowed range.
        Append("部门名称太短了(2..16)!", "Limit 2..16 chars");
        Append("部门名称太长了(2..16)!", "Limit 2..16 chars");
        Append("里程碑名称", "Name");
        Append("里程碑类型", "Mile stone style");
        Append("重复密码", "Confirm");
        Append("重要", "Important");
        Append("销售", "Sale");
        Append("长度为6-32", "6..32 chars");
        Append("问题", "Problem");
        Append("页面下方也可以选择您的项目；", "You can select project below");
        Append("项目", "Project");
        Append("项目名称太短了(4..16)!", "Limited to 4..16 chars");
        Append("项目名称太长了(4..16)!", "Limited to 4..16 chars");
        Append("项目成员", "Members");
        Append("项目文档", "Project");
        Append("项目的事", "Project");
        Append("预约提醒", "Reservation");
        Append("领导", "Leader");
        Append("首页","Home");
    }
    /// <summary>
    /// Items gets every key, duplicates included, in call order; hash keeps only the first English
    /// text given for a key.
    /// </summary>
    private static void Append(string c, string e) {
        Items.Add(c);
        if (hash[c] == null) {
            hash.Add(c, e);
        }
    }
    /// <summary>
    /// Declared below Initialize, yet as static field initializers these are set up before
    /// Initialize first runs.
    /// </summary>
    private static List<string> Items = new List<string>();
    /// <summary>
    /// Chinese key to English text; the only table C reads.
    /// </summary>
    private static System.Collections.Hashtable hash = new System.Collections.Hashtable();
    public static string C(string s)
    {
        if (XConfig.IsEnglish && hash[s] != null)
        {
            // For that one release value, each lowercase "colleagues" in the English text becomes
            // "family"; Replace is case-sensitive, so "Colleagues" and "Colleague Info" stay
            // unchanged.
            if (XConfig.GetRelease == 2014)
            {
                return hash[s].ToString().Replace("colleagues", "family");
            }
            return hash[s].ToString();
        }
        return s;
    }
}
