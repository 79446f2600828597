// Runs the page's Search.js and its SearchBox.Create call with a minimal DOM, types the query,
// presses the button or Enter, and prints where the browser would go.
var fs = require('fs');
var script = fs.readFileSync(process.argv[2], 'utf8');
var call = process.argv[3], query = process.argv[4], action = process.argv[5];
var elements = {};
global.document = { getElementById: function (id) { return elements[id] || (elements[id] = { id: id, value: '' }); } };
global.window = { location: { href: '(stayed)' } };
eval(script + '\n' + call);
var ids = call.match(/'[^']*'/g).map(function (s) { return s.slice(1, -1); });
document.getElementById(ids[3]).value = query;
if (action === 'click')
    document.getElementById(ids[4]).onclick();
else
    document.getElementById(ids[3]).onkeydown({ keyCode: 13 });
console.log(window.location.href);
