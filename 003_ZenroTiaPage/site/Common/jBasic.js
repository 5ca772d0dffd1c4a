// jBasic.js: the common functions of the pages' HTML: forms, div-radios, floating panels, the parts
// of a page loaded from /Utility, following, deleting, projects and departments.
// Plain ES5 on jQuery (1.5 for old IE, 2.1 for the others): only calls both of them have.

$.ajaxSetup({ cache: false });

// Submits the page's form. The Gallery's search pad has none: its choices go into the address.
function Finish() {
    if (!$('#file_search_pad').length) { document.forms[0].submit(); return; }
    var m3 = $('#m3')[0], d = $('#m1').val(), q = $('#m4').val();
    if (m3.value != m3.defaultValue) { d = m3.value; }
    window.location = 'Gallery.aspx?d=' + d + '&p=' + $('#m2').val() + (q ? '&q=' + encodeURIComponent(q) : '');
}

// A div-radio of the group named X_radio ("radio1" chosen, "radio2" not): marks el, its value into #X.
function RadioOne(el) {
    var name = $(el).attr('name');
    $("div[name='" + name + "']").removeClass('radio1').addClass('radio2');
    $(el).removeClass('radio2').addClass('radio1');
    $('#' + name.replace(/_radio$/, '')).val($(el).attr('value'));
}
$(function () { $('div.radio1, div.radio2').click(function () { RadioOne(this); }); });

function GDate(el) {
    var d = prompt('yyyy-mm-dd', el.value);
    if (d && /^\d{4}-\d{1,2}-\d{1,2}$/.test(d)) { el.value = d; }
}

function ShowDefaultImage(img) { img.onerror = null; img.src = '/images/noname.gif'; }
function ShowErrorImage(img) { img.onerror = null; img.src = '/images/error.gif'; }

// One floating panel at a time: under anchor (right-aligned to it for "right"), or fixed at the top
// right without one. Mode "ajax" loads url into it, any other shows url in a frame; the same trigger
// clicked again closes it.
var drop_panel = null, drop_trigger = null;
function DropFloat(anchor, trigger, width, height, url, mode, align) {
    var again = trigger && trigger == drop_trigger;
    DropClose();
    if (again) { return; }
    drop_trigger = trigger;
    drop_panel = $('<div id="drop_panel"><div id="drop_close" onclick="DropClose()">X</div></div>').css('width', width + 'px').appendTo('body');
    var body = $('<div></div>').css('height', height + 'px').appendTo(drop_panel);
    if (anchor) {
        var at = $(anchor).offset(), left = at.left;
        if (align == 'right') { left += $(anchor).outerWidth() - width; }
        drop_panel.css({ left: left + 'px', top: at.top + $(anchor).outerHeight() + 'px' });
    } else {
        drop_panel.addClass('drop_fixed');
    }
    if (mode == 'ajax') { $.get(url, function (answer) { body.html(answer); }); }
    else { body.html('<iframe src="' + url + '" width="' + width + '" height="' + height + '" frameborder="0"></iframe>'); }
}
function DropAjax(anchor, trigger, width, height, url, mode, align) { DropFloat(anchor, trigger, width, height, url, mode, align); }
function DropMobile(trigger, width, height, url) { DropFloat(null, trigger, width, height, url, '', ''); }
function DropClose() {
    if (drop_panel) { drop_panel.remove(); }
    drop_panel = null;
    drop_trigger = null;
}
// Called from the upload panel's frame (Computer/Include/ImageOne, ImageUrl): close, count the files.
function UploaderClose() {
    DropClose();
    $.get('/Utility/UploadEcho.aspx', function (n) { $('#echo_img_count').html(n); });
}
// Mobile: url in a frame in the page's #floatDiv; the same url again closes it.
function FixFloat(height, url) {
    var pad = $('#floatDiv');
    if (pad.find('iframe').attr('src') == url) { pad.html(''); return; }
    pad.html('<iframe src="' + url + '" width="100%" height="' + height + '" frameborder="0"></iframe>');
}
// Called by the answers of /Utility/DiscussCreate (cmd 0) and TransmitPrc (cmd 1) in a panel's frame.
function BlogEcho(id, cmd) {
    DropClose();
    $.get('/Utility/BlogInfo.aspx', { id: id, cmd: cmd }, function (n) { $('#' + (cmd == 0 ? 'dis_count_' : 'tran_count_') + id).html(n); });
}

// The div #id, made before the page's footer (or at the end of the page) the first time.
function Pane(id) {
    var pane = $('#' + id);
    if (!pane.length) {
        pane = $('<div id="' + id + '"></div>');
        if ($('#footer').length) { pane.insertBefore('#footer'); } else { pane.appendTo('body'); }
    }
    return pane;
}
function Load(id, url, data) {
    var pane = Pane(id);
    $.get(url, data, function (answer) { pane.html(answer); });
}
// The blogs of list cmd (/Utility/BlogList) at the page's page_index into selector.
function GetList(selector, cmd) {
    $.get('/Utility/BlogList.aspx', { cmd: cmd, page: page_index }, function (answer) { $(selector).html(answer); });
}
function ShowSummary() { Load('blog_summary', '/Utility/UserSummery.aspx', {}); }
function ShowSummary2(id) { Load('blog_summary', '/Utility/UserSummery.aspx', { iduser: id }); }
function DepartmentSummary(id) { Load('blog_summary', '/Utility/DepartmentSummery.aspx', { id: id }); }
function ShowDiscuss(id) { Load('blog_discuss', '/Utility/BlogDiscuss.aspx', { id: id }); }
function ShowNext(id, iduser) { Load('blog_next', '/Utility/BlogNext.aspx', { id: id, iduser: iduser }); }

// Every 5 s on Computer/Default: new blogs and messages into the summary's pads, shown when any.
function GetMessages() {
    $.get('/Utility/Fresh.aspx', function (answer) { Notice('#blog_first', answer); });
    $.get('/Utility/Messages.aspx', function (answer) { Notice('#msg_pad', answer); });
}
function Notice(selector, answer) {
    if ($.trim(answer).length) { $(selector).html(answer).parent().css('height', 'auto').show(); }
}

// The week calendar of Computer/Default: today's day open in full, the others scroll under the mouse.
function ShowToday(n) { $('#cal_bar_' + n).addClass('w_today'); }
function HideToday(n) { $('#cal_bar_' + n).removeClass('w_today'); }
function MoveAction(e) {
    var y = (e || window.event).clientY - this.getBoundingClientRect().top;
    this.scrollTop = (this.scrollHeight - this.clientHeight) * y / this.clientHeight;
}

// Computer/Project: writer (1) or milestone (0). Computer/Search: the colleagues matching the words.
function ShowPad(n) {
    if ($('#tab3').length) {
        $('#blog_writer').css('height', 'auto');
        $('#tab2').toggle(n == 1);
        $('#tab3').toggle(n == 0);
        return;
    }
    var pane = $('#user_find');
    if (!pane.length) { pane = $('<div id="user_find"></div>').insertAfter('#frmSearch'); }
    $.get('/Utility/UserFind.aspx', { words: $('#words').val() }, function (answer) { pane.html(answer); });
}
function SliderFix(side, left) { $('#slider_' + side).css('left', left + 'px'); }

// Follow (title "create") or unfollow (title "delete") member id; a list of found members
// (Computer/Search #user_find, Mobile/SearchMember #members) is searched again, a page reloaded.
function FocusAction(el, id, checksum) {
    var url = el.title == 'delete' ? '/Utility/FocusErase.aspx' : '/Utility/FocusCreate.aspx';
    $.get(url, { id: id, checksum: checksum }, function (answer) {
        if (answer != 'OK') { alert(answer); }
        else if ($(el).closest('#user_find').length) { ShowPad(0); }
        else if ($(el).closest('#members').length) { $('#members').prev('form').submit(); }
        else { window.location.reload(); }
    });
}
function BlogDelete(id, checksum) { BlogErase(id, checksum, /\/blog\.aspx$/i.test(window.location.pathname) ? '/Computer/' : null); }
function BlogDelete_Mobile(id, checksum) { BlogErase(id, checksum, '/Mobile/'); }
function BlogErase(id, checksum, next) {
    $.get('/Utility/BlogDelete.aspx', { id: id, checksum: checksum }, function (answer) {
        if (answer != 'OK') { alert(answer); } else if (next) { window.location = next; } else { window.location.reload(); }
    });
}

// Project and department lists: the Include forms in a frame in #prj_crt (or as the page without it).
function Frame(selector, url, height) {
    if (!$(selector).length) { window.location = url; return; }
    $(selector).html('<iframe src="' + url + '" width="100%" height="' + height + '" frameborder="0"></iframe>');
}
function Departments() { return /department/i.test(window.location.pathname); }
function CreateForm() { Frame('#prj_crt', Departments() ? '/Computer/Include/DepartmentCreate.aspx' : '/Computer/Include/ProjectCreate.aspx', 320); }
function UpdateForm(id) { Frame('#prj_crt', '/Computer/Include/ProjectEdit.aspx?id=' + id, 320); }
function ProjectEdit(id) { UpdateForm(id); }
function JoinForm(id) { Frame('#prj_crt', '/Computer/Include/ProjectJoin.aspx?id=' + id, 260); }
function InviteForm(id) { Frame('#prj_crt', '/Computer/Include/ProjectInvite.aspx?id=' + id, 300); }
function DeleteForm(id, md5) {
    window.location = (Departments() ? '/Utility/DepartmentOpr.aspx' : '/Utility/ProjectOpr.aspx') + '?opr=delete&id=' + id + '&md5=' + md5;
}
// First click: a words box in #searchForm; then the projects whose titles hold them into #searchPanel.
function SearchProject() {
    var words = $('#prj_words');
    if (!words.length) { $('#searchForm').html('<input type="text" id="prj_words"><div class="sbt" onclick="SearchProject()">&gt;</div>'); return; }
    $.get('/Utility/ProjectSearch.aspx', { words: words.val() }, function (answer) { $('#searchPanel').html(answer); });
}
function JoinAction(el, cmd, id) { $.get('/Utility/ProjectStatus.aspx', { id: id, cmd: cmd }, function () { window.location.reload(); }); }
// A project for the writer's next blog.
function ProjectSelect(id, title) { $('#from').val(id); $('#idstyle').val(2); DropClose(); }
function ProtectIt(el) { $('#pwd_echo').toggle(); }
function ChangeIt(el) { $('#pwd_echo').html('<input type="password" id="cPassword" name="cPassword" size="20" maxlength="16">').show(); }
// ProjectEdit takes a one-character password as "no password".
function UnprotectIt(el) { $('#pwd_echo').html('<input type="hidden" id="cPassword" name="cPassword" value="-">'); $(el).hide(); }
function SendApply(el, id) { $.get('/Utility/ProjectApply.aspx', { id: id }, function (answer) { $(el).html(answer); }); }
function InviteHe(el, prj, usr) { $.get('/Utility/ProjectJoin.aspx', { prj: prj, usr: usr }, function () { window.location.reload(); }); }
function KickoutHe(el, prj, usr) { $.get('/Utility/ProjectJoin.aspx', { prj: prj, usr: usr, cmd: 1 }, function () { window.location.reload(); }); }
function Project2Department(el, id, md5) {
    $.get('/Utility/ProjectOpr.aspx', { id: id, opr: 'depart', md5: md5 }, function (answer) { $('#department_name').html(answer); $(el).hide(); });
}

// A file passed in WeiXin: u the member it was sent to, v the sender, w its time (yyyyMMddHHmmss).
function Download(u, v, w, name) {
    window.open('/Computer/WeiXin/Download.aspx?u=' + u + '&v=' + v + '&w=' + w + '&x=' + encodeURIComponent(name));
}
// EasyShare: share one more folder of the server.
function ShowAdd() {
    var path = prompt('PATH', '');
    if (path) { $.get('/Utility/PathPrc.aspx', { path: path }, function (answer) { if ($.trim(answer)) { alert(answer); } window.location.reload(); }); }
}
