<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
    <title>Riverside Gardens home</title>
    <meta name="description" content="Riverside Gardens grows heirloom tomatoes by the river" />
    <meta name="keywords" content="greenhouse, seedlings" />
</head>
<body>
    <h1>Welcome to Riverside Gardens</h1>
    <p>Our nursery sells perennial lavender and rare orchids all year round.</p>
    <p><a href="About.aspx">About us</a> &middot; <a href="Search.aspx">Search</a></p>
</body>
</html>
