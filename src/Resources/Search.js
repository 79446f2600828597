// Client part of the SearchBox control: sends the visitor to the results page with the query.
var SearchBox = {
    // Wires the button (and Enter in the text box) to open resultsUrl with IndexCatalogue,
    // SearchQuery and WordsMode in the query string; an empty query opens nothing.
    Create: function (resultsUrl, wordsMode, indexCatalogue, queryTextId, searchButtonId) {
        var queryText = document.getElementById(queryTextId);
        var searchButton = document.getElementById(searchButtonId);
        var search = function () {
            var query = queryText.value.replace(/^\s+|\s+$/g, '');
            if (query.length === 0 || resultsUrl.length === 0) {
                return false;
            }
            window.location.href = resultsUrl + (resultsUrl.indexOf('?') === -1 ? '?' : '&') +
                'IndexCatalogue=' + encodeURIComponent(indexCatalogue) +
                '&SearchQuery=' + encodeURIComponent(query) +
                '&WordsMode=' + encodeURIComponent(wordsMode);
            return false;
        };
        searchButton.onclick = search;
        queryText.onkeydown = function (e) {
            e = e || window.event;
            if (e.keyCode === 13) {
                return search();
            }
            return true;
        };
    }
};
