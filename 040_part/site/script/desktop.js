// Placeholder for the core product's desktop client, which is not rebuilt here: it shows in #desktop what
// index.aspx hands it, the desktop's URI and the person (in the page's title), no more.
document.addEventListener('DOMContentLoaded', function () {
  var element = document.getElementById('desktop');
  element.textContent = document.title + ': ' + desktop.uri;
});
