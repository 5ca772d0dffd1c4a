// jMarks.js: marks on blogs (the pad of /Utility/MarksDefine) and project milestones.
// Plain ES5 on jQuery.

// Clicking the value a blog has (old) takes it off; type -1 with "all" takes all marks off.
function MarkAction(id, prj, type, value, old) {
    MarkSend(id, prj, type, value, old, function (answer) { $('#marks_of_' + id).html(answer); DropClose(); });
}
// Mobile: the pad is a frame of the blog's page, which shows the marks again.
function MarkAction_Mobile(id, prj, type, value, old) {
    MarkSend(id, prj, type, value, old, function () { window.parent.location.reload(); });
}
function MarkSend(id, prj, type, value, old, done) {
    $.get('/Utility/MarksCreate.aspx', { id: id, prj: prj, type: type, value: value, cmd: value == old ? -1 : 0 }, done);
}

// Computer/Project: a milestone (#cStoneStyle, #cStone, the day of #mark_year ...) of project #from.
function MarksSubmit(el, url) {
    if (!$.trim($('#cStone').val()).length) { return; }
    $.post('/Utility/MarksPrc.aspx', {
        style: $('#cStoneStyle').val(), stone: $('#cStone').val(), project: $('#from').val(),
        create: $('#mark_year').val() + '-' + $('#mark_month').val() + '-' + $('#mark_day').val()
    }, function () { window.location = url; });
}
