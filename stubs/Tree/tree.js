// Stand-in for the JavaScript tree control of the admin menus, which is not available: the menu
// pages call folderTree.add(id, parentId, name, url, title, target, icon) for each entry, then
// folderTree.draw() writes the entries under parent -1 as nested lists of links.
var folderTree = {
	items: [],
	add: function (id, parentId, name, url, title, target, icon) {
		this.items.push({ id: id, parentId: parentId, name: name, url: url, title: title, target: target });
	},
	html: function (parentId) {
		var s = "";
		for (var i = 0; i < this.items.length; i++) {
			var n = this.items[i];
			if (n.parentId == parentId)
				s += "<li><a href=\"" + n.url + "\" target=\"" + n.target + "\" title=\"" + n.title + "\">" + n.name + "</a>" + this.html(n.id) + "</li>";
		}
		return s == "" ? "" : "<ul>" + s + "</ul>";
	},
	draw: function () {
		document.write(this.html(-1));
	}
};
