<?php
// Stand-in for the game's web server: runs the posted SQL on the posted database (DB) and answers
// a SELECT with its rows as a JSON array of objects. An SQL error answers HTTP 500.
mysqli_report(MYSQLI_REPORT_ERROR | MYSQLI_REPORT_STRICT);
try {
    $db = new mysqli('localhost', getenv('GAME_DB_USER') ?: 'game', getenv('GAME_DB_PASSWORD') ?: 'game', $_POST['DB']);
    $db->set_charset('utf8mb4');
    $result = $db->query($_POST['SQL']);
    if ($result instanceof mysqli_result) {
        echo json_encode($result->fetch_all(MYSQLI_ASSOC));
    } else {
        echo json_encode(['affected_rows' => $db->affected_rows]);
    }
} catch (mysqli_sql_exception $e) {
    http_response_code(500);
    echo $e->getMessage();
}
