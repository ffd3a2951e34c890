<script type="text/javascript">
// Drill-down for report HTML: a click on a group header shows or hides the sections that
// follow it, up to the group's footer or the next header of the same or an outer group.
// Section divs carry the class "s<index>_<prefix>": 0 is the detail, 1-4 the report and page
// headers and footers, 5, 7, 9... the group headers and 6, 8, 10... the group footers.
function c1r_index(el) {
	var m = /(^|\s)s(\d+)_/.exec(el.className || '');
	return m ? parseInt(m[2], 10) : -1;
}
function c1r_isHidden(el) {
	var st = window.getComputedStyle ? window.getComputedStyle(el, null) : el.currentStyle;
	return st && st.display == 'none';
}
function c1r_showHide(e) {
	e = e || window.event;
	var hdr = e.currentTarget || e.srcElement;
	while (hdr && (hdr.nodeType != 1 || c1r_index(hdr) < 0)) hdr = hdr.parentNode;
	if (!hdr) return;
	var n = c1r_index(hdr);
	var list = [];
	for (var el = hdr.nextSibling; el; el = el.nextSibling) {
		if (el.nodeType != 1) continue;
		var m = c1r_index(el);
		if (m < 0) continue;
		// stop at the own footer, a header of the same or an outer group, an outer footer
		// or the report footer
		if (m == n + 1 || (m >= 5 && m % 2 == 1 && m <= n) || (m >= 6 && m % 2 == 0 && m < n) || m == 2) break;
		list.push(el);
	}
	if (list.length == 0) return;
	var show = c1r_isHidden(list[0]);
	for (var i = 0; i < list.length; i++) list[i].style.display = show ? 'block' : 'none';
}
</script>
