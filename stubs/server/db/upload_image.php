<?php
// Stand-in for the game's web server: stores the posted fileToUpload in uploads/ under its file name.
$file = $_FILES['fileToUpload'] ?? null;
if ($file === null || $file['error'] !== UPLOAD_ERR_OK) {
    http_response_code(400);
    exit('no file');
}
$dir = __DIR__ . '/uploads';
if (!is_dir($dir)) {
    mkdir($dir);
}
$name = basename($file['name']);
if (!move_uploaded_file($file['tmp_name'], "$dir/$name")) {
    http_response_code(500);
    exit('not stored');
}
echo "stored $name";
