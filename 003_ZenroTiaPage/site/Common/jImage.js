// jImage.js: pictures, sounds, videos and files of blogs, galleries, EasyShare and avatars.
// Plain ES5 on jQuery.

function ImageCheck(img) { if (img.width > 240) { img.width = 240; } }
function imgAutosize(img) { if (img.width > 200) { img.width = 200; } }
// A remote picture shown 90 wide: a tall one is cut down to 90 high.
function imageAutoThumbs(img) { if (img.height > 90) { img.style.width = 'auto'; img.height = 90; } }

// A picture over the whole window; click does what click says.
function ImageView(url, click) {
    $('#image_view').remove();
    $('<div id="image_view"><img src="' + url + '"></div>').click(click).appendTo('body');
}
// url is the thumbnail of an uploaded picture (name_thumbs.ext) or a remote picture.
function ImageShow2(el, url) { ImageView(url.replace('_thumbs.', '.'), function () { $(this).remove(); }); }
// Gallery: the pictures (div tips="n" title="url") one after the other, each click the next.
function SlideShow(n) {
    var item = $("div[tips='" + n + "']");
    if (!item.length) { $('#image_view').remove(); return; }
    ImageView(item.attr('title'), function () { SlideShow(n + 1); });
}
function Thumb(url) {
    var dot = url.lastIndexOf('.');
    return /^http:/i.test(url) || dot < 0 ? url : url.substring(0, dot) + '_thumbs' + url.substring(dot);
}
// The galleries' pictures (div imgList, title the picture; Computer/Gallery's have tips too): the
// thumbnail, a click shows the picture.
$(function () {
    $("div[id='imgList'][title]").each(function () {
        var thumb = Thumb($(this).attr('title'));
        $(this).html('<img src="' + thumb + '">').click(function () { ImageShow2(this, thumb); });
    });
});

function AudioShow(el, url) { el.onclick = null; $(el).html('<audio src="' + url + '" controls autoplay></audio>'); }
function VideoShow(el, url) { el.onclick = null; $(el).html('<embed src="' + url + '" width="320" height="240">'); }
// A blog's document: its text (/Utility/FileContent) under it.
function FileShow(el, id) { DropAjax(el, el, 566, 290, '/Utility/FileContent.aspx?id=' + id, 'ajax', 'middle'); }
// A gallery's document.
function FileShow2(id) {
    if (/^\/mobile\//i.test(window.location.pathname)) { window.location = '/Mobile/Include/FileShow.aspx?id=' + id; return; }
    DropFloat(null, null, 780, 420, '/Computer/Include/FileShow.aspx?id=' + id, '', '');
}

// EasyShare folder: fileArray ("@" a picture with its thumbnail in the folder's Thumbs.db, "*" a
// picture without, "!" another file, then the encrypted path) and fileNames ("name|icon").
function PageShow() {
    var html = '';
    for (var i = 0; i < file_count; i++) {
        var name = fileNames[i].split('|'), file = fileArray[i].substring(1);
        var src = fileArray[i].charAt(0) == '@' ? '/Utility/Thumbs.aspx?file=' + file : '/images/folders/' + name[1];
        html += '<div id="panel" onclick="window.open(\'/Utility/FileShow.aspx?file=' + file + '\')"><img src="' + src + '"><div id="filename">' + name[0] + '</div></div>';
    }
    $('#show_panel').html(html);
}

// Computer/Include/AvatarFix: a click on the avatar picks the 90x90 square around it, shown by
// AvatarShow; a click on that square keeps it as the new avatar.
function ImageOk(img) {
    var square = $('<img src="/Computer/Include/AvatarShow.aspx">').insertAfter(img)[0];
    $(img).click(function (e) {
        var at = $(img).offset(), at_x = Math.max(0, Math.round(e.pageX - at.left - 45)), at_y = Math.max(0, Math.round(e.pageY - at.top - 45));
        square.src = '/Computer/Include/AvatarShow.aspx?x=' + at_x + '&y=' + at_y;
        square.onclick = function () { square.src = '/Computer/Include/AvatarShow.aspx?f=1&x=' + at_x + '&y=' + at_y; };
    });
}
