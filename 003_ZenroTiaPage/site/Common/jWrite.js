// jWrite.js: the writer (#blog_writer with #cContent, #idstyle, #from, #predate), its pads, and
// the comment forms. Plain ES5 on jQuery.

function ShowWriter() {
    $('#blog_writer').css('height', 'auto').show();
    $('#tab2').show();
    $('#tab3').hide();
    $('#cContent').focus();
}
// A day ahead on the week calendar: the blog shows from that day ("\u9884\u7ea6:" is what WritePrc takes off).
function ShowDateWriter(date) { ShowWriter(); $('#predate').html('\u9884\u7ea6:' + date); }
function HideDateWriter() { $('#predate').html(''); }

// Posts the writer to /Utility/WritePrc, then opens url; an answer "ERROR:..." is shown instead.
function MagicSubmit(el, url) {
    var content = $('#cContent').val();
    if (!$.trim(content).length) { return; }
    $.post('/Utility/WritePrc.aspx', { cContent: content, idstyle: $('#idstyle').val(), from: $('#from').val(), predate: $('#predate').text() }, function (answer) {
        if (answer.indexOf('ERROR:') == 0) { alert(answer); } else { window.location = url; }
    });
}

// The schedule pad (/Utility/Information): first time and repeat, kept by /Utility/Time.
function LoopDown() { DropAjax($('#icon_pad')[0], $('#writer_down_1')[0], 636, 140, '/Utility/Information.aspx', 'ajax', 'middle'); }
function SchaduleAction(n) { Schadule('schadule', n); }
function TimeAction(select) { Schadule(select.id, select.value); }
function Schadule(control, value) {
    $.get('/Utility/Time.aspx', { control: control, value: value }, function (answer) { $('#predating').html(answer); });
}

// The pads of emotions, topics and listeners add to the text.
function Insert(text) {
    var box = $('#cContent')[0];
    box.value += text;
    box.focus();
}
function AddEmotion(n) { Insert('[EM]' + n + '[/EM]'); }
function Huati(el, title) { Insert('#' + title + '#'); }
function SayTo(el, id, name) { Insert('@' + name + ' '); }

// The answer to a formatted blog (FormatedWeibo.WeiboToHtml: k_count questions cContent1..n, as
// text boxes, radios or checkboxes) as one comment: {_text_}, (*)chosen, [*]checked.
function CreateDiscuss(el) {
    var answers = [], n = parseInt($('#k_count').val(), 10);
    for (var i = 1; i <= n; i++) {
        if ($('#cContent' + i).length) { answers.push('{_' + $('#cContent' + i).val() + '_}'); }
        $("input[name='cContent" + i + "_radio']:checked").each(function () { answers.push('(*)' + this.value); });
        $("input[name='cContent" + i + "_checkbox']:checked").each(function () { answers.push('[*]' + this.value); });
    }
    $.post('/Utility/DiscussCreate.aspx', { idBlog: $('#idBlog').val(), cContent: answers.join(' ') }, function () { window.location.reload(); });
}
// The comment form of /Utility/BlogDiscuss, sent from the page it is in (Computer or Mobile Blog):
// DiscussCreate's answer would lead to the Computer page.
function CreateDiscussSingle() {
    if ($.trim($('#cContent').val()).length) { $.post('/Utility/DiscussCreate.aspx', $(document.form1).serialize(), function () { window.location.reload(); }); }
}
