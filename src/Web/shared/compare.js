/* ElraVan comparison viewer: the two PDFs side by side and the list of their changes.
   The program runs `var data = {...}; window.initComparison(data);` after load and binds
   window.browserState; in a plain browser that object is absent and nothing is sent. */
(function () {
    'use strict';

    var LeftTrue = 3, RightTrue = 4; // ToggleState values (src/ComparisonDisplay/ToggleState.cs)
    var view = { data: null, changes: [], scrollMap: [], sync: false, lineDiff: false, ignorePaired: false, zoom: 0, older: 1, newer: 1 };
    var other = { older: 'newer', newer: 'older' };

    function $(id) { return document.getElementById(id); }

    // CefSharp (75+) binds a registered object when the page asks for it.
    if (window.CefSharp && !window.browserState) window.CefSharp.BindObjectAsync('browserState');

    function setState(name, value) {
        if (window.browserState) window.browserState[name] = value;
    }

    function el(tag, cls, text) {
        var e = document.createElement(tag);
        e.className = cls;
        e.textContent = text;
        return e;
    }

    function load(url) {
        return fetch(url).then(function (r) {
            if (!r.ok) throw new Error(url + ': ' + r.status);
            return r.json();
        });
    }

    /** Opens a side ('older' or 'newer') at a page through the PDF viewer's #page fragment.
        The viewer ignores a new fragment on a loaded frame, so a fresh frame replaces it. */
    function open(side, page) {
        var old = $(side + 'Frame'), frame = old.cloneNode(false);
        view[side] = Math.max(1, page);
        $(side + 'Page').textContent = 'page ' + view[side];
        frame.onload = old.onload;
        frame.src = view.data[side + 'File'] + '#page=' + view[side] + (view.zoom ? '&zoom=' + view.zoom : '') + '&navpanes=0';
        old.parentNode.replaceChild(frame, old);
    }

    /** The page on side `to` matching `page` on side `from`: the nearest scroll map entry at or before it. */
    function mapPage(page, from, to) {
        var f = from === 'older' ? 'OlderPage' : 'NewerPage', best = null;
        view.scrollMap.forEach(function (e) {
            if (e[f] <= page && (!best || e[f] > best[f])) best = e;
        });
        return best ? best[to === 'older' ? 'OlderPage' : 'NewerPage'] : page;
    }

    /** Steps one side by a page; with sync scroll on, the other side follows to the matching page. */
    function step(side, by) {
        if (!view.data) return;
        open(side, view[side] + by);
        if (view.sync) open(other[side], mapPage(view[side], side, other[side]));
    }

    function show(c) {
        var older = c.Older ? c.Older.Page : mapPage(c.Newer.Page, 'newer', 'older');
        var newer = c.Newer ? c.Newer.Page : mapPage(c.Older.Page, 'older', 'newer');
        open('older', older);
        open('newer', newer);
    }

    function sameLine(a, b) {
        if (!a || !b) return !a && !b;
        return a.Page === b.Page && a.Bottom < b.Top && b.Bottom < a.Top;
    }

    function joinText(a, b) {
        return a && b ? a + ' ' + b : a || b;
    }

    /** The listed changes: paired ones dropped when ignored; with line diff, one entry per line. */
    function entries() {
        var out = [];
        view.changes.forEach(function (c) {
            if (view.ignorePaired && c.Older && c.Newer) return;
            var last = out[out.length - 1];
            if (view.lineDiff && last && sameLine(last.Older, c.Older) && sameLine(last.Newer, c.Newer)) {
                last.Type = last.Type === c.Type ? c.Type : 'Changed';
                last.OlderText = joinText(last.OlderText, c.OlderText);
                last.NewerText = joinText(last.NewerText, c.NewerText);
            } else {
                out.push({ Type: c.Type, OlderText: c.OlderText, NewerText: c.NewerText, Older: c.Older, Newer: c.Newer });
            }
        });
        return out;
    }

    function render() {
        var list = $('changes'), items = entries();
        list.textContent = '';
        items.forEach(function (c) {
            var li = document.createElement('li');
            var where = [c.Older ? 'Left p.' + c.Older.Page : '', c.Newer ? 'Right p.' + c.Newer.Page : ''];
            li.appendChild(el('span', 'where', where.join(' ').trim()));
            li.appendChild(el('span', 'type ' + c.Type, c.Type));
            if (c.OlderText) li.appendChild(el('del', '', c.OlderText));
            if (c.NewerText) li.appendChild(el('ins', '', c.NewerText));
            li.onclick = function () {
                var sel = list.querySelector('.selected');
                if (sel) sel.classList.remove('selected');
                li.classList.add('selected');
                show(c);
            };
            list.appendChild(li);
        });
        $('changesTitle').textContent = 'Changes (' + items.length + ')';
        $('lineDiff').classList.toggle('on', view.lineDiff);
        $('ignorePaired').classList.toggle('on', view.ignorePaired);
    }

    function showSync() {
        $('syncScroll').classList.toggle('on', view.sync);
    }

    function showTour() {
        $('tour').hidden = false;
    }

    /** Sets the side's rendered flag once its frame holds a PDF (an error page does not count). */
    function watch(side, flag) {
        $(side + 'Frame').onload = function () {
            var doc = this.contentDocument;
            if (!doc || doc.contentType === 'application/pdf') setState(flag, true);
        };
    }

    /** The program changes syncScroll and startTour on its side too; the page reads them here. */
    function poll() {
        var s = window.browserState;
        if (!s) return;
        if (!!s.syncScroll !== view.sync) {
            view.sync = !!s.syncScroll;
            showSync();
        }
        if (s.startTour) showTour();
    }

    window.InternalBehaviors = {
        setLineDiffAlgorithm: function (on) { view.lineDiff = !!on; render(); },
        setIgnorePairedLines: function (on) { view.ignorePaired = !!on; render(); },
        zoomIn: function () {
            view.zoom = view.zoom ? Math.min(view.zoom + 25, 400) : 100; // from fit-to-width to 100 %, then +25 %
            if (view.data) {
                open('older', view.older);
                open('newer', view.newer);
            }
        }
    };

    window.initComparison = function (data) {
        view.data = data;
        $('olderTitle').textContent = data.olderFileTitle;
        $('newerTitle').textContent = data.newerFileTitle;
        watch('older', 'leftDocRendered');
        watch('newer', 'rightDocRendered');
        open('older', 1);
        open('newer', 1);
        Promise.all([load(data.changesFile), load(data.scrollMapFile)]).then(function (r) {
            view.changes = r[0] || [];
            view.scrollMap = r[1] || [];
            render();
        }).catch(function (e) {
            $('changesTitle').textContent = 'The changes could not be read (' + e.message + ')';
        });
        if (data.isFirstRun) showTour();
    };

    $('syncScroll').onclick = function () {
        view.sync = !view.sync;
        setState('syncScroll', view.sync);
        showSync();
    };
    $('startTour').onclick = function () { setState('startTour', true); showTour(); };
    $('tourClose').onclick = function () { $('tour').hidden = true; setState('startTour', false); };
    $('printLeft').onclick = function () { setState('togglePrinting', LeftTrue); };
    $('printRight').onclick = function () { setState('togglePrinting', RightTrue); };
    $('saveLeft').onclick = function () { setState('toggleSaving', LeftTrue); };
    $('saveRight').onclick = function () { setState('toggleSaving', RightTrue); };
    $('lineDiff').onclick = function () { window.InternalBehaviors.setLineDiffAlgorithm(!view.lineDiff); };
    $('ignorePaired').onclick = function () { window.InternalBehaviors.setIgnorePairedLines(!view.ignorePaired); };
    $('zoomIn').onclick = function () { window.InternalBehaviors.zoomIn(); };
    ['older', 'newer'].forEach(function (side) {
        $(side + 'Prev').onclick = function () { step(side, -1); };
        $(side + 'Next').onclick = function () { step(side, 1); };
    });
    setInterval(poll, 500);
})();
