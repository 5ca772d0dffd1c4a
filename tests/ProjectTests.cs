using System;
using Elvitra.Base;
using Xunit;

namespace ZenroTia.Tests
{
    /// <summary>
    /// Departments and projects as the free edition runs them: no key sets release 2012, so creating
    /// refuses and there are no projects; the pages still answer and keep their own checks.
    /// </summary>
    public class ProjectTests
    {
        [Fact]
        public void DepartmentsJoinAndLeaveWhileCreationRefuses()
        {
            SiteClient bob = SiteClient.Member("bob");
            string title = "dept" + DateTime.Now.Ticks;
            Assert.Contains("error.gif", bob.Post("/Computer/Include/DepartmentCreate.aspx", "idRoot=0&cTitle=" + title));
            Assert.DoesNotContain(title.ToUpper(), bob.Get("/Computer/DepartmentList.aspx"));
            Assert.Equal(200, bob.Status);

            // Joining is by a department's link, whose checksum the site makes for the member it shows
            // it to (here no department shows); a bad checksum, or the plain MD5 of the id and the
            // action, changes nothing.
            bob.Get("/Utility/DepartmentOpr.aspx?opr=join&id=7&md5=bad");
            Assert.Equal("/Computer/DepartmentList.aspx", bob.Location);
            Assert.Contains("alert(", bob.Get("/Computer/Department.aspx?id=7"));
            bob.Get("/Utility/DepartmentOpr.aspx?opr=join&id=7&md5=" + XString.MD5("7!join"));
            Assert.Equal("/Computer/DepartmentList.aspx", bob.Location);
            Assert.Contains("alert(", bob.Get("/Computer/Department.aspx?id=7"));
            bob.Get("/Utility/DepartmentBack.aspx");
            Assert.Equal(200, bob.Status);
        }

        [Fact]
        public void ProjectsRefuseCreationAndAnswerWithNoProjects()
        {
            SiteClient alice = SiteClient.Member("alice");
            string title = "prj" + DateTime.Now.Ticks;
            string page = alice.Post("/Computer/Include/ProjectCreate.aspx",
                "iGrade=2&idRoot=0&cTitle=" + title + "&cContent=x&dStart=2026-01-01&dEnd=2027-01-01");
            Assert.Contains("error.gif", page);
            Assert.DoesNotContain("frmPrj", page);
            Assert.DoesNotContain(title.ToUpper(), alice.Get("/Computer/ProjectList.aspx"));
            Assert.Equal(200, alice.Status);
            Assert.DoesNotContain(title, alice.Get("/Utility/ProjectSearch.aspx?words=" + title));

            // Not a member: the project page sends back to the list, the mobile one home.
            Assert.Contains("window.location.href='/Computer/ProjectList.aspx'", alice.Get("/Computer/Project.aspx?id=7"));
            alice.Get("/Mobile/Project.aspx?id=7");
            Assert.Equal("/Mobile/Default.aspx", alice.Location);
            alice.Get("/Computer/Include/ProjectEdit.aspx");
            Assert.Equal("/Computer/ProjectList.aspx", alice.Location);
            alice.Get("/Utility/ProjectDelete.aspx?id=7&checksum=bad");
            Assert.Equal("/Computer/ProjectList.aspx", alice.Location);
            Assert.Contains("本项目尚无成员", alice.Get("/Utility/ProjectSummery.aspx?id=7"));
            Assert.Equal("", alice.Get("/Utility/ProjectMembers.aspx?id=7"));   // members only, as the project page
            Assert.Equal("", new SiteClient().Get("/Utility/ProjectMembers.aspx?id=7"));
            Assert.Equal("", new SiteClient().Get("/Utility/ProjectSummery.aspx?id=7"));
            Assert.Equal("ERROR", alice.Get("/Utility/ProjectDuplicate.aspx?root=0&ctitle=" + title));
        }

        [Fact]
        public void CopyrightWithoutAGoodKeyChangesNothing()
        {
            SiteClient visitor = new SiteClient();
            Assert.Equal("OK", visitor.Get("/Utility/Copyright.aspx"));
            Assert.Equal("", visitor.Get("/Utility/Copyright.aspx?copy=" + XString.UrlEncrypt("bad")));
            Assert.Contains("error.gif", SiteClient.Member("carol").Get("/Computer/Include/ProjectCreate.aspx"));
            Assert.Contains("SORRY!", visitor.Get("/Computer/Copyright.aspx"));
        }
    }
}
